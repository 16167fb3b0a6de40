/*
 * Describes one selectable location: a localized name and description, a price label, and an
 * unlock flag read from FileBasedPrefs. Init styles the icon and the button. For opened Endless or
 * boss-arena locations, it also adds a label showing a stored count.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocationsClass : MonoBehaviour
{
	public Locations location;

	public Sprite icon;

	public int pricePercents;

	public bool OnlyUltimate;

	public bool Endless;

	public bool BossArena;

	public string bossCustomString;

	public Image iconImage;

	public Transform textRoot;

	public GameObject textObj;

	private Text myText;

	public string Name => SmartLocalization.LanguageManager.Instance.GetTextValue("locations_" + location);

	public string Description => SmartLocalization.LanguageManager.Instance.GetTextValue("locations_dsc_" + location);

	public void Init()
	{
		// The Ultimate flag zeroes the percentage, so Price falls through to its other labels.
		if (FileBasedPrefs.GetInt("Ultimate", 0) == 1)
		{
			pricePercents = 0;
		}
		iconImage.color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
		if (iconImage && icon)
		{
			iconImage.sprite = icon;
		}
		if (Opened && (Endless || BossArena))
		{
			myText = Object.Instantiate(textObj, base.transform).GetComponent<Text>();
			myText.transform.localPosition = textObj.transform.localPosition;
			// Created under this object to take the template's local position, then moved to
			// textRoot while keeping its world position.
			myText.transform.SetParent(textRoot);
			if (Endless && FileBasedPrefs.GetInt(location + "Endless", 0) != 0)
			{
				myText.text = FileBasedPrefs.GetInt(location + "Endless", 0).ToString();
			}
			else if (BossArena && FileBasedPrefs.GetInt(bossCustomString, 0) != 0)
			{
				// The boss value is shown minus one, and only when the result is above one.
				// Example: a stored 4 shows 3, while a stored 2 gives 1 and leaves the label
				// empty.
				int num = FileBasedPrefs.GetInt(bossCustomString, 0) - 1;
				if (num > 1)
				{
					myText.text = num.ToString();
				}
				else
				{
					myText.text = "";
				}
			}
			else
			{
				myText.text = "";
			}
		}
		if (OnlyUltimate && FileBasedPrefs.GetInt("Ultimate", 0) == 0)
		{
			if (myText)
			{
				myText.text = "";
			}
			GetComponent<Image>().color = new Color(1f, 0.55f, 0f, 1f);
		}
		else
		{
			GetComponent<Image>().color = new Color(0.37f, 0.37f, 0.37f, 1f);
		}
	}

	public string Price
	{
		get
		{
			if (Endless)
			{
				return SmartLocalization.LanguageManager.Instance.GetTextValue("ui_Endless");
			}
			if (pricePercents > 0)
			{
				return "-" + pricePercents + "% " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_coins");
			}
			if (FileBasedPrefs.GetInt("Ultimate", 0) == 1 && !BossArena)
			{
				return SmartLocalization.LanguageManager.Instance.GetTextValue("ui_justDungeon");
			}
			return "";
		}
	}

	public bool Opened
	{
		get
		{
			if (Endless)
			{
				// Endless locations use their own key, the location name plus Endless, which also
				// holds the number Init shows.
				return FileBasedPrefs.GetInt(location + "Endless", 0) >= 1;
			}
			return FileBasedPrefs.GetInt(location.ToString(), 0) >= 1;
		}
	}
}
