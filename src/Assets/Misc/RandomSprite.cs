using UnityEngine;

// Picks one of its sprites (and a random turn and flip) for the renderer, e.g. for pooled blood stains.
public class RandomSprite : MonoBehaviour
{
    public Sprite[] sprites = new Sprite[0];
    public bool randomRotation = true;
    public SpriteRenderer target;

    public void Randomize()
    {
        if (!target)
        {
            target = GetComponent<SpriteRenderer>();
        }
        if (target && sprites.Length > 0)
        {
            target.sprite = sprites[Random.Range(0, sprites.Length)];
            target.flipX = Random.value < 0.5f;
        }
        if (randomRotation)
        {
            transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
        }
    }
}
