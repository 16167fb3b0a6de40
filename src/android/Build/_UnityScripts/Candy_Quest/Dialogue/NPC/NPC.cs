/*
 * An NPC creature that holds the dialogue nodes DialogueSystem starts from. Its Update and
 * FixedUpdate tick its controller as an AIController. Death clears it as the target of the local
 * player and of any listed player, then spawns blood and destroys the object.
 */
using UnityEngine;

public class NPC : Creature
{
	[Header("NPC")]
	public bool atFight;

	public int dialogueIndex;

	/// <summary>
	/// StartDialogue only checks this for null; the conversation itself opens at
	/// Nodes[dialogueIndex].
	/// </summary>
	public string Dialogue;

	public DialogueNode[] Nodes;

	public GameObject RangeObj;

	public GameObject WeaponRightHandSprite;

	private PlayerController PC;

	private void Awake()
	{
		Init();
	}

	public void Staing()
	{
	}

	private void Update()
	{
		((AIController)ctrl).UpdateTick();
	}

	private void FixedUpdate()
	{
		((AIController)ctrl).FixedUpdateTick();
	}

	public override void Death()
	{
		if (GameManager.Instance.Player_Mine() && GameManager.Instance.Player_Mine().GetComponent<PlayerController>().playerTarget == this)
		{
			GameManager.Instance.Player_Mine().GetComponent<PlayerController>().playerTarget = null;
		}
		// Any player in playerList targeting this NPC loses that target; the local player then
		// retargets only when auto-target is on or a target lock is set.
		foreach (Character player in GameManager.Instance.playerList)
		{
			if (player && player.ctrl.playerTarget == this)
			{
				player.ctrl.playerTarget = null;
				if (player == GameManager.Instance.Player_Mine() && (SettingsManager.Instance.main_autoTarget.isOn || GameManager.Instance.Player_Mine().GetComponent<PlayerController>().lockTarget))
				{
					GameManager.Instance.Player_Mine().GetComponent<Controller>().UpdTarget(Vector2.zero);
				}
			}
		}
		CreateBlood();
		Object.Destroy(base.gameObject);
	}
}
