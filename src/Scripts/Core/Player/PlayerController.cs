/*
 * Drives the locally controlled player each frame. Update merges key-binding movement with the
 * touch joystick or arrow buttons into _direction, chooses a target, sets facing and camera zoom,
 * then ticks pets and spawned mobs. FixedUpdate moves by that same _direction, re-aims at the
 * target at most every half second and runs the pets' and mobs' physics ticks. Start initialises
 * only the controlled instance. It loads this class's saved skill picks from FileBasedPrefs and
 * restores the saved pet when the character asks for one. Score and cleared-floor counters are
 * kept here for other code to query.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PathologicalGames;
using c;

public class PlayerController : Controller
{
	[Header ("PlayerController")]
	public Vector2 _direction;

	/// <summary>
	/// Cached in Init and searched for again in Update if it is still missing while the ARROWS
	/// input is used.
	/// </summary>
	MovementArrows MA;

	public bool rotateToTarget, autoTarget;

	public RightPanel RP;

	public GameObject targetCursor;

    public TrailRenderer trails;

    /// <summary>
    /// Hidden instance of targetCursor, created in Init.
    /// </summary>
    GameObject tC;

	/// <summary>
	/// Joystick named "Movement", looked up in Update only while the input type is TOUCHSMART.
	/// </summary>
	UltimateJoystick UJ;

	/// <summary>
	/// Raw score; GetScore reports it divided by ten.
	/// </summary>
	int score;

	public SO_Skill customSkill_Spd;
	public SO_Skill customSkill_Str;
	public SO_Skill customSkill_Spec;
	public CharacterStats customSkill_Spd_stat;
	public CharacterStats customSkill_Str_stat;
	public CharacterStats customSkill_Spec_stat;

	public bool lockTarget;

	/// <summary>
	/// Re-types the base creature as Character; the getter returns null when the stored creature is
	/// not a Character.
	/// </summary>
	public new Character _creature { get { return base._creature as Character; } set { base._creature = value; } }

	[Header ("Sounds")]
	public AudioClip[] DushSounds;
	
	/// <summary>
	/// Consecutive PC-aiming frames whose ray hit no valid enemy; once it reaches 32, the next miss
	/// drops the target.
	/// </summary>
	int counterForResetTarget = 0;
	/// <summary>
	/// Earliest time FixedUpdate may re-aim at the target again.
	/// </summary>
	float nextRotate;
	int clearedFloors;

	void Start ()
	{
		// Keeps the player object alive across scene loads.
		DontDestroyOnLoad(gameObject);
		trails = GetComponentInChildren<TrailRenderer>();
		// Non-controlled instances skip skill and pet loading entirely.
		if (controlled)
		{
			Init();
			LoadDefault();

			if (_creature.checkPet)
			{
				LoadPets();
			}
		}
	}
	public void AddScore(int value)
	{
		score = score + value;
	}
	public int GetScore()
	{
		// Integer division drops the remainder: a score of 57 gives 5, and 9 gives 0.
		return score/10;
	}

	void LoadDefault()
	{
		// Keys join the class number with a suffix, so class value 2 reads "curSkill2_spd",
		// "curSkill2_str" and "curSkill2_spc". Missing keys give 0, and each value is narrowed to
		// a byte.
		LoadDefaultRPC(_creature.charClass
			, (byte)FileBasedPrefs.GetInt("curSkill" + (int)_creature.charClass + "_spd", 0)
			, (byte)FileBasedPrefs.GetInt("curSkill" + (int)_creature.charClass + "_str", 0)
			, (byte)FileBasedPrefs.GetInt("curSkill" + (int)_creature.charClass + "_spc", 0));

		// Falls back to a scene search when the singleton is not yet assigned.
		if(PlayerInputManager.Instance)
			PlayerInputManager.Instance.UpdateSkillsIcons();
		else
			FindObjectOfType<PlayerInputManager>().UpdateSkillsIcons();
	}

	/// <summary>
	/// Casts raw bytes into the enums of the given class only. The other classes' skill fields keep
	/// their earlier values, and a class not listed changes nothing.
	/// </summary>
	public void LoadDefaultRPC(CharacterClasses charClass, byte spd, byte str, byte spec)
	{
		switch (charClass)
		{
			case CharacterClasses.WARRIOR:
				warriorSkill_Speed = (WarriorSkillsSpeed)spd;
				warriorSkill_Strength = (WarriorSkillsStrength)str;
				warriorSkill_Special = (WarriorSkillsSpecial)spec;
				break;
			case CharacterClasses.ARCHER:
				archerSkill_Speed = (ArcherSkillsSpeed)spd;
				archerSkill_Strength = (ArcherSkillsStrength)str;
				archerSkill_Special = (ArcherSkillsSpecial)spec;
				break;
			case CharacterClasses.WIZARD:
				wizardSkill_Speed = (WizardSkillsSpeed)spd;
				wizardSkill_Strength = (WizardSkillsStrength)str;
				wizardSkill_Special = (WizardSkillsSpecial)spec;
				break;
			case CharacterClasses.HUNTER:
				hunterSkill_Speed = (HunterSkillsSpeed)spd;
				hunterSkill_Strength = (HunterSkillsStrength)str;
				hunterSkill_Special = (HunterSkillsSpecial)spec;
				break;
			case CharacterClasses.BERSERKER:
				bersSkill_Speed = (BerserkerSkillsSpeed)spd;
				bersSkill_Strength = (BerserkerSkillsStrength)str;
				bersSkill_Special = (BerserkerSkillsSpecial)spec;
				break;
			case CharacterClasses.NECROM:
				NecroSPD = (NecromSkillSpeed)spd;
				NecroSTR = (NecromSkillStrength)str;
				NecroSPEC = (NecromSkillSpecial)spec;
				break;
		}
	}

	public void Init () 
	{
		// Without a GameManager singleton, the component on the object tagged "GameController" is
		// used.
		if(!GameManager.Instance)
			GameManager.Instance = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
		
		_creature = GetComponent<Character> ();
		
		MA = FindObjectOfType<MovementArrows>();
		
		if(CameraController.Instance)
			CameraController.Instance.SetOrthographicSize(_creature.FOV_normal);

		RP = FindObjectOfType<RightPanel>();

		// The cursor starts hidden.
		tC = (GameObject)Instantiate (targetCursor);
		tC.SetActive (false);

		SetSpawnedMobsPositions(true);
	}
	/// <summary>
	/// The saved pet key is "pet" plus the current character index, and its value is a creatureID
	/// followed by that same index. The loop finds the matching PetsDB entry. It returns without
	/// adding anything if Pets already holds a creature whose creatureID equals that entry's enum
	/// name; otherwise it loads and adds the pet. CheckPetsUiRightButton is reached only when no
	/// entry matched.
	/// </summary>
	public void LoadPets()
	{
		if(PetsDB.Instance == null)
		{
			Instantiate(Resources.Load("PetsDB"));
		}
		// Instance is checked again after the spawn, so the loop is skipped if the singleton is
		// still unset.
		if(PetsDB.Instance)
		for(int i = 0; i < PetsDB.Instance.AllPets.Length; i++)
		{
			if (FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0), "") == (PetsDB.Instance.AllPets[i].GetComponent<Mob>().creatureID + FileBasedPrefs.GetInt("curChar", 0)))
			{
				if (Pets != null)
				{
					foreach (GameObject temp in Pets)
						if (string.Equals(temp.GetComponent<Mob>().creatureID, ((PetsDB.Pets)i).ToString()))
							return;
				}
				AddPet(PetsDB.Instance.LoadPet((PetsDB.Pets)i));
				return;
			}
		}
		GameManager.Instance.CheckPetsUiRightButton();
	}
	/// <summary>
	/// The new pet follows this transform. Temporary pets skip the companion UI, unparenting and
	/// DontDestroyOnLoad.
	/// </summary>
	public void AddPet(GameObject go, bool temp = false)
	{
		Pets.Add(go);
		// Count - 1 is the pet just added.
		Pets[Pets.Count - 1].GetComponent<AIController> ().followTarget = transform;
		Pets[Pets.Count - 1].GetComponent<AIController>().firstTarget = true;
		Pets[Pets.Count - 1].GetComponent<AIController>().OverlapTargets(false);
		if (!temp)
		{
			if(GameManager.Instance)
			GameManager.Instance.PetUI.AddCompanion(Pets [Pets.Count - 1].GetComponent<Creature>(), Pets[Pets.Count - 1].GetComponent<Creature>().icon);
			Pets[Pets.Count - 1].transform.SetParent(null);
			DontDestroyOnLoad(Pets[Pets.Count - 1]);
            SetSpawnedMobsPositions(false);
        }
	}

	void Update () 
	{	
		if (!controlled)
			return;

		// Runs setup late if the creature has not finished initialising.
		if (!_creature.initialed)
		{
			Init();
			_creature.Init();
		}

		if (GameManager.Instance.inputType == GameManager.InputTypes.TOUCHSMART && !UJ)
			UJ = UltimateJoystick.GetUltimateJoystick("Movement");

		// On death and inventory screens, the return also comes before the pet, mob and own ticks.
		if (GameManager.Instance.screenState == GameManager.ScreenStates.DEATHSCREEN || GameManager.Instance.screenState == GameManager.ScreenStates.INVENTORY)
			return;

		if (RP && !RP.panelPress)
		{
			// The product is clamped to 0–2.8: AttackSpeed 2 with a mod of 1.5 gives 3, which is
			// set as 2.8. It updates only while the right panel isn't pressed.
			anim.SetFloat("speedAttack", Mathf.Clamp(_creature.AttackSpeed * attackSpeedMod, 0f, 2.8f));
		}

		// Joystick or arrow input is added on top of the binding, so the vector can exceed length
		// 1; Roll normalises it.
		_direction = KeyBinding.Instance.playerActions.Move;

		if (UJ && GameManager.Instance.inputType == GameManager.InputTypes.TOUCHSMART)
		{
			_direction.x += UJ.GetHorizontalAxis();
			_direction.y += UJ.GetVerticalAxis();
		}
		else if (GameManager.Instance && GameManager.Instance.inputType == GameManager.InputTypes.ARROWS)
		{
			if (!MA)
				MA = FindObjectOfType<MovementArrows>();

			_direction = _direction + MA.Direction();
		}

		// Zoom is left alone while paused. Block, stealth or WizSpecial ease toward FOV_mod, and
		// running eases toward 1.12 times the normal size at a faster rate.
		if (Time.timeScale > 0)
		{
			if ((anim.GetBool("Block")) || stealth || anim.GetBool("WizSpecial"))
				CameraController.Instance.LerpOrthographicSize(_creature.FOV_mod, 0.06f);
			else if (run)
				CameraController.Instance.LerpOrthographicSize(_creature.FOV_normal * 1.12f, 0.14f);
			else
				CameraController.Instance.LerpOrthographicSize(_creature.FOV_normal, 0.06f);
		}

		bool rotated = false;

		if(GameManager.Instance.inputType == GameManager.InputTypes.PC)
		{
			if(playerTarget == null || !GameManager.Instance.autoTarget)
			{
				if(!lockTarget && Time.timeScale > 0 && canMove == true)
				{
					GameManager.Instance.mouseWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

					Vector2 direction = (GameManager.Instance.mouseWorldPosition - (Vector2)transform.position).normalized;

					bool targetFinded = false;
					float minDist = 99f;

					// The ray follows the current facing (transform.right) and is as long as the
					// distance to the mouse. The nearest enemy hit within squared distance 99 that
					// has a clear line wins. Each switch clears the old Mob's highlight and sets
					// the new one's.
					foreach (RaycastHit2D hit in Physics2D.RaycastAll(transform.position, transform.right, Vector2.Distance(transform.position, GameManager.Instance.mouseWorldPosition), targets))
					{
						if (hit.transform.GetComponent<Creature>() && hit.transform.GetComponent<Creature>().faction != _creature.faction &&
							(transform.position - hit.transform.position).sqrMagnitude < minDist && !ObstacleToTarget(hit.transform.position)) 
						{
							if (playerTarget is Mob)
								((Mob)playerTarget).UpdateTargetProperties();
							
							playerTarget = hit.transform.GetComponent<Creature>();
							
							if (playerTarget is Mob)
								((Mob)playerTarget).UpdateTargetProperties(true, _creature.torch);
							
							minDist = (transform.position - hit.transform.position).sqrMagnitude;

							targetFinded = true;
							counterForResetTarget = 0;
						}
					}

					if (!targetFinded)
					{
						// The counter stops at 32 and is not reset by dropping the target, so the
						// 33rd straight miss clears the target and later misses keep it empty.
						if (counterForResetTarget >= 32)
						{
							if (playerTarget && playerTarget is Mob)
								((Mob)playerTarget).UpdateTargetProperties();
							playerTarget = null;
						}
						else
							counterForResetTarget++;
					}

					// Facing follows the mouse, and setting rotated skips the fallbacks below.
					Rotate(direction);
					rotated = true;
				}
			}
		}

		// Fallback order: the target when auto-targeting or locked, then the gamepad right stick
		// (ignored while a target exists), then the move direction.
		if (!rotated)
		{
			if (playerTarget != null && (GameManager.Instance.autoTarget || lockTarget))
			{
				RotateToTarget();
			}
			else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD && KeyBinding.Instance.playerActions.ActiveDevice.RightStick != Vector2.zero)
			{
				if (!playerTarget)
					Rotate(KeyBinding.Instance.playerActions.ActiveDevice.RightStick);
			}
			else
			{
				Rotate(_direction);
			}
		}

        if (!stealth)
		ArchSpecial();

		// Pets and mobs are ticked from this loop, and destroyed entries are skipped.
		for (int i = 0; i < Pets.Count; i++)
		{
		    if (Pets[i])
		        Pets[i].GetComponent<Creature>().UpdateTick();
		}
		for (int i = 0; i < SpawnedMobs.Count; i++)
		{
		    if (SpawnedMobs[i])
		        SpawnedMobs[i].GetComponent<Creature>().UpdateTick();
		}

		UpdateTick ();
	}

	void FixedUpdate () 
	{
		if (!controlled)
			return;

		// In a Bolt session, any screen other than PLAY moves with zero input.
		if (BoltNetwork.IsConnected && GameManager.Instance.screenState != GameManager.ScreenStates.PLAY)
		{
			Move(Vector2.zero);
			return;
		}

		Move (_direction);

		if(Time.time > nextRotate)
		{
			if(GameManager.Instance.autoTarget || lockTarget)
			{
				RotateToTarget(false);
				nextRotate = Time.time + 0.5f;
			}
		}

		// The target counts as lost when it is inactive or its squared distance exceeds 18, about
		// 4.24 units; only lockTarget then calls UpdTarget.
		if (playerTarget)
		if (!playerTarget.gameObject.activeInHierarchy || (myTransform.position - playerTarget.transform.position).sqrMagnitude > 18f)
		{
			if (lockTarget)
				UpdTarget();
		}

		for (int i = 0; i < Pets.Count; i++)
		{
			if (Pets[i])
				Pets[i].GetComponent<AIController>().FixedUpdateTick();
		}

		for (int i = 0; i < SpawnedMobs.Count; i++)
		{
			if (SpawnedMobs[i])
				SpawnedMobs[i].GetComponent<AIController>().FixedUpdateTick();
		}
	}
	/// <summary>
	/// Needs canMove, staing above 0 and non-zero input. It turns to the input direction. Within
	/// 0.5 units it deals 1 damage to shown, non-wall containers and pushes AI creatures away. It
	/// then plays the effect, clears canMove and costs 4 stamina while alive.
	/// </summary>
	public void Roll()
	{
		if (canMove && staing > 0)
		{
			if (_direction != Vector2.zero)
			{
				// Shortening the stored vector keeps its angle: (1, 1) of length 1.414 becomes
				// (0.707, 0.707).
				if(_direction.magnitude > 1)
					_direction.Normalize();
				
				float angle = Mathf.Atan2(_direction.y, _direction.x) * Mathf.Rad2Deg;
				myTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

				if (_creature.alive)
				{
					foreach (Collider2D coll in Physics2D.OverlapCircleAll(myTransform.position, 0.5f, targets))
					{
						if (coll.GetComponent<Container>() && !coll.GetComponent<Container>().hide && coll.tag != "Wall")
							coll.GetComponent<Container>().SetDamage(1, false);
						else if (coll.GetComponent<AIController>())
							coll.GetComponent<AIController>().PushMeFromPoint(myTransform.position);
					}
				}
				if (BoltNetwork.IsConnected)
				{
					_creature.BoltEntityCharacter.SendRollEvent();
				}

				// The effect runs before the stamina cost, so ST_cur 5 plays the normal roll and
				// is then left at 1.
				RollEffect();
				canMove = false;
				if (_creature.alive)
					_creature.ST_cur -= 4;
			}
		}
	}
	public void RollEffect()
	{
		anim.ResetTrigger("Reset");
		if (_creature.ST_cur >= 4)
			anim.SetTrigger("roll");
		else
			anim.SetTrigger("rollSlow");

		StartCoroutine(RollCloudCoroutine(transform.position));
	}
	/// <summary>
	/// After 0.125 s it plays a random dash clip (index 0 when there is only one). It then spawns a
	/// cloud at the roll's starting position, destroyed after 2 s.
	/// </summary>
	IEnumerator RollCloudCoroutine(Vector2 position)
	{
		yield return new WaitForSeconds(0.125f);
		if (SFXController.Instance && DushSounds.Length > 0)
		{
			int temp = 0;
			if (DushSounds.Length > 1)
				temp = Random.Range(0, DushSounds.Length);
			SFXController.Instance.PlaySFX(DushSounds[temp]);
		}
		Destroy((GameObject)Instantiate(RollClouds, position, Quaternion.identity), 2f);
	}
	
	public void ClearedFloorsIncrement()
	{
		clearedFloors++;
	}
	public void ClearedFloorsSet(int value)
	{
		// Negative values are ignored.
		if (value >= 0)
			clearedFloors = value;
	}
	public int GetClearedFloorsCount()
	{
		return clearedFloors;
	}
	/// <summary>
	/// True only when the pet saved for the current character is already in Pets. It also spawns
	/// PetsDB if that is missing.
	/// </summary>
	public bool HasOwnPet()
	{
		if (PetsDB.Instance == null)
		{
			Instantiate(Resources.Load("PetsDB"));
		}
		if (PetsDB.Instance && Pets != null && Pets.Count > 0)
			for (int i = 0; i < PetsDB.Instance.AllPets.Length; i++)
			{
				if (FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0), "") == (PetsDB.Instance.AllPets[i].GetComponent<Mob>().creatureID + FileBasedPrefs.GetInt("curChar", 0)))
				{
					if (Pets != null)
					{
						foreach (GameObject temp in Pets)
							if (string.Equals(temp.GetComponent<Mob>().creatureID, ((PetsDB.Pets)i).ToString()))
								return true;
					}
				}
			}
		return false;
	}

	public bool HasPets()
    {
		return Pets.Count > 0 || SpawnedMobs.Count > 0;
	}

	public bool HasPet(string name)
    {
		// Searches Pets first, then SpawnedMobs, by exact creatureID.
		if (HasPets())
        {
			foreach (GameObject go in Pets)
				if (go.GetComponent<Creature>().creatureID == name)
					return true;
			foreach (GameObject go in SpawnedMobs)
				if (go.GetComponent<Creature>().creatureID == name)
					return true;
		}

		return false;
	}

	public void ChangePetsFaction(c.Factions faction)
    {
		foreach (GameObject go in Pets)
			go.GetComponent<Creature>().faction = faction;

		foreach (GameObject go in SpawnedMobs)
			go.GetComponent<Creature>().faction = faction;
	}

	public void ShakeCameraInstance(float time, float str, bool ignoreControlled = false)
    {
        if (CameraController.Instance)
            CameraController.Instance.Shake(time, str, ignoreControlled);
    }
}
