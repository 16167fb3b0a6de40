/*
 * Drives a picker panel for skills and starting classes. ShowUI activates the content, re-centres
 * the layout children, pauses time when not connected and focuses the default button. SelectSkill
 * and SelectStartClass play a per-index hide animation and start a coroutine that, after one real
 * second, hides the content, restores the time scale and clears focus. SelectStartClass also
 * writes class flags to FileBasedPrefs and, for indexes 1 and 2, replaces the local player with a
 * new character prefab that takes over its inventory, level and XP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PassiveSkillsUI : MonoBehaviour
{
	public static PassiveSkillsUI Instance;

	public GameObject[] Content;

	public HorizontalLayoutGroup group;

	public Text[] SkillsTitles;

	public Image[] SkillsIcons;

	public Text[] SkillsDescription;

	public Button DefaultSelection;

	private Animator anim;

	private Coroutine DisableTemp;

	private void Awake()
	{
		Instance = this;
		anim = GetComponent<Animator>();
		GameObject[] content = Content;
		foreach (GameObject gameObject in content)
		{
			gameObject.SetActive(value: false);
		}
		// The layout group stays disabled; ShowUI instead pins each child's anchors to the centre.
		group.enabled = false;
	}

	public void ShowUI()
	{
		// Returns if there is no content or the first entry is already active, so repeated calls
		// don't restart the show animation or pause again.
		if (Content.Length == 0 || Content[0].activeInHierarchy)
		{
			return;
		}
		anim.enabled = true;
		anim.SetTrigger("Show");
		GameObject[] content = Content;
		foreach (GameObject gameObject in content)
		{
			gameObject.SetActive(value: true);
		}
		for (int j = 0; j < group.transform.childCount; j++)
		{
			group.transform.GetChild(j).GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
			group.transform.GetChild(j).GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
		}
		// Time stops only when there is no GameManager or it reports not connected; otherwise the
		// game keeps running behind the panel.
		if (!GameManager.Instance || !GameManager.Instance.isConnected)
		{
			Time.timeScale = 0f;
		}
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(DefaultSelection.gameObject);
	}

	public void SelectSkill(int index)
	{
		anim.SetTrigger("Hide_" + index);
		// Any pending hide is stopped before a new one starts, so only one coroutine disables the
		// panel.
		if (DisableTemp != null)
		{
			StopCoroutine(DisableTemp);
		}
		DisableTemp = StartCoroutine(DisableCoroutine());
	}

	public void SelectStartClass(int index)
	{
		anim.SetTrigger("Hide_" + index);
		if (DisableTemp != null)
		{
			StopCoroutine(DisableTemp);
		}
		DisableTemp = StartCoroutine(DisableCoroutine());
		switch (index)
		{
		case 0:
			// Case 0 raises bld_war to at least 1 and sets curChar to 0 without replacing the
			// player.
			if (FileBasedPrefs.GetInt("bld_war") < 1)
			{
				FileBasedPrefs.SetInt("bld_war", 1);
			}
			FileBasedPrefs.SetInt("curChar", 0);
			break;
		case 2:
		{
			// Case 2 clears bld_war only when it is exactly 1, raises bld_arch to at least 1 and
			// sets curChar to 1.
			if (FileBasedPrefs.GetInt("bld_war") == 1)
			{
				FileBasedPrefs.SetInt("bld_war", 0);
			}
			if (FileBasedPrefs.GetInt("bld_arch") < 1)
			{
				FileBasedPrefs.SetInt("bld_arch", 1);
			}
			FileBasedPrefs.SetInt("curChar", 1);
			// Each occupied equipment slot is unequipped before the inventory list is copied into
			// the new character.
			if (GameManager.Instance.Player_Mine().Weapon)
			{
				GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Weapon);
			}
			if (GameManager.Instance.Player_Mine().Shield)
			{
				GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Shield);
			}
			if (GameManager.Instance.Player_Mine().Body)
			{
				GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Body);
			}
			if (GameManager.Instance.Player_Mine().Head)
			{
				GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Head);
			}
			// The new character spawns at the old one's position and rotation. Its lvl is copied,
			// then UpdateXPmax runs, then xp_cur is copied, and finally the old player object is
			// destroyed.
			GameObject archerObject = UnityEngine.Object.Instantiate(UnityEngine.Object.FindObjectOfType<Generation>().characters[1], GameManager.Instance.Player_Mine().transform.position, GameManager.Instance.Player_Mine().transform.rotation);
			archerObject.GetComponent<Character>().inventory = new List<SO_Item>(GameManager.Instance.Player_Mine().inventory);
			archerObject.GetComponent<Character>().lvl = GameManager.Instance.Player_Mine().lvl;
			archerObject.GetComponent<Character>().UpdateXPmax();
			archerObject.GetComponent<Character>().xp_cur = GameManager.Instance.Player_Mine().xp_cur;
			UnityEngine.Object.Destroy(GameManager.Instance.Player_Mine().gameObject);
			break;
		}
		// Case 1 mirrors case 2, using bld_wzrd, curChar 2 and characters[2].
		case 1:
		{
			if (FileBasedPrefs.GetInt("bld_war") == 1)
			{
				FileBasedPrefs.SetInt("bld_war", 0);
			}
			if (FileBasedPrefs.GetInt("bld_wzrd") < 1)
			{
				FileBasedPrefs.SetInt("bld_wzrd", 1);
			}
			FileBasedPrefs.SetInt("curChar", 2);
			if (GameManager.Instance.Player_Mine().Weapon)
			{
				GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Weapon);
			}
			if (GameManager.Instance.Player_Mine().Shield)
			{
				GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Shield);
			}
			if (GameManager.Instance.Player_Mine().Body)
			{
				GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Body);
			}
			if (GameManager.Instance.Player_Mine().Head)
			{
				GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Head);
			}
			GameObject wizardObject = UnityEngine.Object.Instantiate(UnityEngine.Object.FindObjectOfType<Generation>().characters[2], GameManager.Instance.Player_Mine().transform.position, GameManager.Instance.Player_Mine().transform.rotation);
			wizardObject.GetComponent<Character>().inventory = new List<SO_Item>(GameManager.Instance.Player_Mine().inventory);
			wizardObject.GetComponent<Character>().lvl = GameManager.Instance.Player_Mine().lvl;
			wizardObject.GetComponent<Character>().UpdateXPmax();
			wizardObject.GetComponent<Character>().xp_cur = GameManager.Instance.Player_Mine().xp_cur;
			UnityEngine.Object.Destroy(GameManager.Instance.Player_Mine().gameObject);
			break;
		}
		}
	}

	private IEnumerator DisableCoroutine()
	{
		// A realtime wait is needed because ShowUI may have set timeScale to 0, which would stall
		// a scaled wait.
		yield return new WaitForSecondsRealtime(1f);
		GameObject[] content = Content;
		foreach (GameObject gameObject in content)
		{
			gameObject.SetActive(value: false);
		}
		Time.timeScale = 1f;
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
	}
}
