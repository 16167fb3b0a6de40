/*
 * Redraws the minimap every frame as a texture with one pixel per WorldGrid.passageMap cell.
 * Passable cells are floor, and blocked cells touching any passable cell among their eight
 * neighbours are walls. All other cells and the outer ring are background, and the player and mobs
 * are painted over in green and red.
 */
using UnityEngine;
using UnityEngine.UI;

public class Minimap : MonoBehaviour
{
	public Color BG_color, Floor_color, Wall_color;
	int width, height;

	WorldGrid WG;
	RawImage image;
	PlayerController PC;
	GameManager GM;
	Texture2D lastTexture;

	void Start () {
		image = gameObject.GetComponent<RawImage>();
        WG = FindObjectOfType<WorldGrid>();
        GM = FindObjectOfType<GameManager>();
		PC = FindObjectOfType<PlayerController>();
	}

	void LateUpdate()
	{

		// The player is searched for again each frame while missing, since it may appear after
		// Start.
		if (!PC)
		{
			PC = FindObjectOfType<PlayerController>();
		}
		if(WG!=null && WG.passageMap != null)
		{
			width = WG.passageMap.GetLength(0);
			height = WG.passageMap.GetLength(1);
			Texture2D mapTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);

			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Vector2 position = new Vector2(x, y);
					mapTexture.SetPixel(x, y, GetMapColor(position));
				}
			}
			// Point filtering keeps each cell a sharp square when the small texture is stretched
			// over the RawImage.
			mapTexture.filterMode = FilterMode.Point;
			mapTexture.Apply();

			// Textures created at runtime are not freed automatically, so the previous frame's
			// texture is destroyed before it is replaced.
			if (lastTexture != null) Destroy(lastTexture);
			lastTexture = mapTexture;
			image.texture = mapTexture;
		}


	}

	Color GetMapColor(Vector2 position)
	{
		Color color = new Color();
		
		// The one-cell outer ring is always background, which also keeps the x±1 and y±1 neighbour
		// reads below inside the array.
		if(position.x< 1 || position.y < 1 || position.x >= WG.passageMap.GetLength(0) - 1 || position.y >= WG.passageMap.GetLength(1) - 1)
		{
			color = BG_color;
		}
		else
		{
			if (!WG.passageMap[(int)position.x, (int)position.y])
			{
				if (WG.passageMap[(int)position.x - 1, (int)position.y] || WG.passageMap[(int)position.x + 1, (int)position.y] || WG.passageMap[(int)position.x, (int)position.y - 1]
			|| WG.passageMap[(int)position.x, (int)position.y + 1] || WG.passageMap[(int)position.x - 1, (int)position.y - 1]
			|| WG.passageMap[(int)position.x + 1, (int)position.y + 1] || WG.passageMap[(int)position.x + 1, (int)position.y - 1]
			|| WG.passageMap[(int)position.x - 1, (int)position.y + 1])
				{
					color = Wall_color;
				}
				else
				{
					color = BG_color;
				}
			}
			else
			{
				color = Floor_color;
			}

			// World positions are truncated to ints, so a player at (5.7, 3.2) lands on cell (5,
			// 3). The player wins over a mob on the same cell, and markers are drawn only on inner
			// cells.
			if (PC && (int)PC.transform.position.x == position.x && (int)PC.transform.position.y == position.y)
			{
				color = Color.green;
			}
			else
			{
				foreach (GameObject mons in GM.mobsGo)
				{
					if ((int)mons.transform.position.x == position.x && (int)mons.transform.position.y == position.y)
					{
						color = Color.red;
					}
				}
			}
		}
		return color;
	}
}
