/*
 * Moves a coin or gem icon in UI space toward targetPosition and banks it on destruction.
 * Initialize must run after targetPosition is set: it fixes the direction, shows a +value popup
 * and a spawn sound, and starts the one-second lifetime. OnDestroy, when active, adds value to the
 * saved count and animates the matching counter.
 */
using UnityEngine;

public class BaseCoinsUpper : MonoBehaviour
{
	public int value = 1;

	public AudioClip goldSFX;

	public AudioClip[] goldSpawn;

	private Animator anim;

	public Vector2 targetPosition;

	private RectTransform rect;

	private Vector2 direction;

	public MoneyType type;

	private float maxLifetime = 1f;

	public bool active;

	private float creationTime;

	private void Awake()
	{
		if (type == MoneyType.Coins)
		{
			anim = BaseManager.Instance.txt_coins.GetComponent<Animator>();
		}
		else
		{
			anim = BaseManager.Instance.txt_gems.GetComponent<Animator>();
		}
		rect = GetComponent<RectTransform>();
	}

	public void Initialize()
	{
		direction = (targetPosition - (Vector2)rect.localPosition).normalized;
		if (type == MoneyType.Coins)
		{
			PopupTextManager.Instance.CreatePopupText(rect.position, "+" + value, Color.yellow, Random.Range(0.8f, 1.2f));
		}
		else
		{
			PopupTextManager.Instance.CreatePopupText(rect.position, "+" + value, Color.green, Random.Range(0.8f, 1.2f));
		}
		if (SFXController.Instance && goldSpawn.Length != 0)
		{
			SFXController.Instance.PlaySFX(goldSpawn[Random.Range(0, goldSpawn.Length)]);
		}
		creationTime = Time.time;
	}

	private void Update()
	{
		// Direction stays zero until Initialize, so the icon does not move before then.
		if (direction != Vector2.zero)
		{
			direction = (targetPosition - (Vector2)rect.localPosition).normalized;
			rect.Translate(direction * 25f);
			// Ends after 1 second or within about 14.1 units of the target, since 200 is a squared
			// distance; the icon moves 25 units per frame.
			if (Time.time - creationTime > maxLifetime || (targetPosition - (Vector2)rect.localPosition).sqrMagnitude < 200f)
			{
				Destr();
			}
		}
	}

	public void Destr()
	{
		Object.Destroy(base.gameObject);
	}

	private void OnDestroy()
	{
		// Only an active icon pays out, so destroying an inactive one grants nothing.
		if (active)
		{
			if (type == MoneyType.Coins)
			{
				FileBasedPrefs.SetInt("money", FileBasedPrefs.GetInt("money", 0) + value);
			}
			else
			{
				FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + value);
			}
			BaseManager.Instance.UpdateMoneyText();
			anim.SetTrigger("Up");
			if (SFXController.Instance)
			{
				SFXController.Instance.PlaySFX(goldSFX);
			}
		}
	}
}
