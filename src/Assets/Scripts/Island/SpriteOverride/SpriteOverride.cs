/*
 * Picks a tile's sprite from which neighbouring cells hold other tiles. Each instance registers
 * its position with the shared SpriteOverrideManager in Awake. In Start it asks the manager for a
 * delayed refresh, and that refresh calls Initialize on every registered tile. Initialize checks
 * the four cells one unit away in the manager's dictionary and picks a random sprite from the
 * array that matches the occupied sides. Registration has to finish before Initialize runs,
 * because a neighbour missing from the dictionary counts as an open side.
 */
using UnityEngine;

public class SpriteOverride : MonoBehaviour
{
    public Sprite[] defaults;
    public Sprite[] TopLeftSprites;
    public Sprite[] TopSprites;
    public Sprite[] TopRightSprites;
    public Sprite[] LeftSprites;
    public Sprite[] RightSprites;
    public Sprite[] DownLeftSprites;
    public Sprite[] DownSprites;
    public Sprite[] DownRightSprites;
    public Sprite[] SingleSprites;

    private bool inited;

    private void Awake()
    {
        // If the manager's Awake has not run yet, Instance is still null, so it is taken from the
        // component on the GameManager object before registering.
        if (SpriteOverrideManager.Instance == null)
            SpriteOverrideManager.Instance = GameManager.Instance.GetComponent<SpriteOverrideManager>();

        // AddToDictionary snaps the position itself, so the raw transform position can be passed.
        SpriteOverrideManager.Instance.AddToDictionary(transform.position, GetComponent<SpriteOverride>());
    }

    private void Start()
    {
        // Every tile's Start restarts the manager's one-second timer. A batch of tiles spawned
        // together therefore gets a single refresh pass, about a second after the last one starts.
        SpriteOverrideManager.Instance.UpdateAfterDelayRequest();
    }

    // Set sprites
    public void Initialize()
    {
        // Snapped with the same RoundToFraction call and 0.5 step that AddToDictionary uses, so
        // the neighbour lookups below match the stored keys.
        Vector2 currentPos = new Vector2(MercenaryController.RoundToFraction(transform.position.x, 0.5f), MercenaryController.RoundToFraction(transform.position.y, 0.5f));

        // Only the four orthogonal neighbours at exactly one unit are checked; diagonals play no
        // part.
        bool Left = SpriteOverrideManager.Instance.dictionary.ContainsKey(new Vector2(currentPos.x - 1, currentPos.y));
        bool Right = SpriteOverrideManager.Instance.dictionary.ContainsKey(new Vector2(currentPos.x + 1, currentPos.y));
        bool Down = SpriteOverrideManager.Instance.dictionary.ContainsKey(new Vector2(currentPos.x, currentPos.y - 1));
        bool Up = SpriteOverrideManager.Instance.dictionary.ContainsKey(new Vector2(currentPos.x, currentPos.y + 1));

        // Each branch tests a full combination of sides. For example, Right and Down occupied with
        // Left and Up empty gives a top-left corner. Any combination not listed, such as only
        // Left, or Left and Right without Up or Down, falls through to SingleSprites. When the
        // chosen array is empty the current sprite is kept; the int Random.Range excludes its
        // upper bound, so the index stays valid.
        if (Left && Right && Down && Up)
            GetComponent<SpriteRenderer>().sprite = defaults.Length > 0 ? defaults[Random.Range(0, defaults.Length)] : GetComponent<SpriteRenderer>().sprite;
        else if (!Left && Right && Down && !Up)
            GetComponent<SpriteRenderer>().sprite = TopLeftSprites.Length > 0 ? TopLeftSprites[Random.Range(0, TopLeftSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
        else if (Left && Right && Down && !Up)
            GetComponent<SpriteRenderer>().sprite = TopSprites.Length > 0 ? TopSprites[Random.Range(0, TopSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
        else if (Left && !Right && Down && !Up)
            GetComponent<SpriteRenderer>().sprite = TopRightSprites.Length > 0 ? TopRightSprites[Random.Range(0, TopRightSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
        else if (!Left && Right && Down && Up)
            GetComponent<SpriteRenderer>().sprite = LeftSprites.Length > 0 ? LeftSprites[Random.Range(0, LeftSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
        else if (Left && !Right && Down && Up)
            GetComponent<SpriteRenderer>().sprite = RightSprites.Length > 0 ? RightSprites[Random.Range(0, RightSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
        else if (!Left && Right && !Down && Up)
            GetComponent<SpriteRenderer>().sprite = DownLeftSprites.Length > 0 ? DownLeftSprites[Random.Range(0, DownLeftSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
        else if (Left && Right && !Down && Up)
            GetComponent<SpriteRenderer>().sprite = DownSprites.Length > 0 ? DownSprites[Random.Range(0, DownSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
        else if (Left && !Right && !Down && Up)
            GetComponent<SpriteRenderer>().sprite = DownRightSprites.Length > 0 ? DownRightSprites[Random.Range(0, DownRightSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
        else
            GetComponent<SpriteRenderer>().sprite = SingleSprites.Length > 0 ? SingleSprites[Random.Range(0, SingleSprites.Length)] : GetComponent<SpriteRenderer>().sprite;

        inited = true;
    }
}
