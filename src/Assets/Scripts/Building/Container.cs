/*
 * Container is a destructible prop that rolls its loot once on Start, takes hits either locally or
 * through a Bolt entity controller, and on death hands out that loot and plays its destruction
 * effects. SetDamage is the entry point: DamageReaction gives visual feedback on every peer, then
 * SetDamagePrivat lowers hp and runs the death sequence. On a network session, only the owner of
 * the entity (or an offline game) subtracts hp, rolls loot and runs the death sequence. Loot
 * objects are created up front and kept inactive in droped until death passes them to
 * GameManager.CreateLoot. OnDestroy covers clients that never ran the death path, and turns any
 * linked Master NPC hostile.
 */
using System;
using System.Collections.Generic;
using Bolt;
using MoreMountains.NiceVibrations;
using UnityEngine;

public class Container : MonoBehaviour {
	/// <summary>
	/// Hit points, compared against the DamageSprites thresholds; offline or on the owning peer it
	/// is lowered only by SetDamagePrivat.
	/// </summary>
	public float hp;
	/// <summary>
	/// Loot budget; Start multiplies it by a random 0.5–1.5 factor and the dungeon level, then
	/// clamps it to 0–25000. For example, 100 with factor 1.2 on level 3 becomes 360.
	/// </summary>
	public float price;
	public bool DestroyParent;
	public List<SpriteRenderer> hideUnderWaterSprites;
	/// <summary>
	/// Entries are scanned in list order and the first one whose hp is at or above the current hp
	/// sets the sprite. With entries 50 then 20 and hp at 10, the 50 entry wins, so the order of
	/// the list matters.
	/// </summary>
	public List<DamageSprites> damageSprites;
	[Space]
	public List<GameObject> coinsDrop;
	public List<SO_Item> itemsList;

	/// <summary>
	/// Lowers the coin-branch chance (0.45 − mod) and raises the item-keep chance (0.35 + mod) by
	/// the same amount.
	/// </summary>
	[Range(-0.35f, 0.35f)] public float itemDropMod;
	public bool itemDrop100persent;
	/// <summary>
	/// Radius in which every Creature receives AttackDebuff on death; 0 or less skips it.
	/// </summary>
	public float explRange;
	public float explDamage;
	[Space]
	public GameObject DamageParticles;
	public GameObject DestroyedParticles;
	public GameObject DestroyedParticles2;
	public GameObject DestroyedSpawnObjects;

	/// <summary>
	/// Number of DestroyedSpawnObjects spawned on death, with destrSpawnObj_range as the positional
	/// spread and destrSpawnObj_chance rolled once for the whole batch.
	/// </summary>
	public int destrSpawnObj_count;
	public float destrSpawnObj_range;
	public float destrSpawnObj_chance = 1F;

	[Space]
	public bool particlesOnColliderPosition;
	public bool hide;
	public Debuff AttackDebuff;
	public bool canBarricadeArch;
	public bool canAntiBarricadeArch;
	public bool coffin;
	public NPC Master;

	/// <summary>
	/// Caps on coin drops, trash drops (non-equip items) and equip-type drops in GenerateLoot.
	/// </summary>
	public int maxCoins = 5;
	public int maxTrashDrop = 2;
	public int maxOtherDrop = 1;
	/// <summary>
	/// Filled with the icons of the first dropped items that carry an item, one per renderer.
	/// </summary>
	public SpriteRenderer[] ShowItemsSRs;

	public bool canBeDestroyedByTrap = true;
	bool shaked;
	public bool playDamageAnimation = true;
	/// <summary>
	/// Forwarded with each networked attack event.
	/// </summary>
	public int childIndex = -1;
	/// <summary>
	/// Loot rolled at Start; the objects stay inactive here until the container dies.
	/// </summary>
	public List<GameObject> droped = new List<GameObject>();
	public AudioClip DestroySound;
	public AudioClip[] DestroySoundsArray;


	GameManager GM;
	ContainerNetworkController CNC;
	/// <summary>
	/// When set, every method returns immediately, so the object has no runtime behaviour.
	/// </summary>
	public bool EDITOR_OBJECT;
	/// <summary>
	/// Makes sure death particles spawn at most once across DamageReaction, SetDamagePrivat and
	/// OnDestroy.
	/// </summary>
	bool destrParticlesInstanced;
	void Start() {
		if (EDITOR_OBJECT) return;
		GM     = GameManager.Instance;
		price *= UnityEngine.Random.Range(0.5F, 1.5F) * GM.curDungLvl;
		price  = Mathf.Clamp(price, 0, 25000);

		// The controller is looked up on this object first, then on the parent. If neither has
		// one, CNC stays null and damage takes the offline path.
		if (GetComponent<ContainerNetworkController>())
			CNC = GetComponent<ContainerNetworkController>();
		else if (transform.parent != null && transform.parent.GetComponent<ContainerNetworkController>())
			CNC = transform.parent.GetComponent<ContainerNetworkController>();

		GenerateLoot();
	}

	/// <summary>
	/// The reaction runs first and on every peer. An arrow owned by this peer sticks to the
	/// container if it survives the hit, and is destroyed otherwise. The attack is sent and applied
	/// only when there is no source, the source is not attached, or this peer owns it, so each hit
	/// is reported by the peer that owns the projectile.
	/// </summary>
	public void SetDamage(float dmg = 1f, bool notPlayerDamage = false, bool containerDestrEffect = false, BoltEntity source = null) {
		if (EDITOR_OBJECT) return;

		DamageReaction(dmg, notPlayerDamage);

		if (BoltNetwork.IsConnected && CNC) {
			if (source && source.GetComponent<ArrowController>() && source.IsAttached && source.IsOwner
			    && !source.GetComponent<ArrowController>().returnToFather) {
				// The comparison uses hp before subtraction and dmg before any
				// containerDestrEffect tripling.
				if (hp > dmg) source.transform.SetParent(transform);
				else BoltNetwork.Destroy(source.gameObject);
			}

			if (!source || !source.IsAttached || source.IsOwner) {
				CNC.SendEvent_Attack(dmg, source, childIndex);
				SetDamagePrivat(dmg, notPlayerDamage, containerDestrEffect);
			}
		}
		else SetDamagePrivat(dmg, notPlayerDamage, containerDestrEffect);
	}

	/// <summary>
	/// Purely cosmetic, and it does not change hp. Camera shake and vibration fire only offline, or
	/// when the local player is within 3 units (squared distance under 9). The death check predicts
	/// the kill from damage &gt;= hp before hp is lowered.
	/// </summary>
	public void DamageReaction(float damage, bool notPlayerDamage) {
		Collider2D thisCollider = GetComponent<Collider2D>();

		if (DamageParticles) {
			Destroy(Instantiate(DamageParticles, particlesOnColliderPosition ? transform.TransformPoint(thisCollider.offset) : transform.position, Quaternion.identity).gameObject, 1);
		}

		if (!notPlayerDamage && playDamageAnimation) {
			if (!BoltNetwork.IsConnected
			    || (GameManager.Instance.Player_Mine() != null && (GameManager.Instance.Player_Mine().transform.position - transform.position).sqrMagnitude < 9)) {
				if (SettingsManager.Instance && SettingsManager.Instance.main_vibration.isOn)
					MMVibrationManager.Haptic(HapticTypes.LightImpact);
				CameraController.Instance.Shake(0.04F, 0.03F);
			}
		}

		// shaked stays true while a Shake coroutine runs, which stops new hits from stacking extra
		// coroutines.
		if (!shaked && playDamageAnimation)
			StartCoroutine(Shake(0.085F, 0.12F));

		foreach (DamageSprites ds in damageSprites) {
			if (hp <= ds.hp) {
				GetComponent<SpriteRenderer>().sprite = ds.sprite;
				break;
			}
		}

		if (damage >= hp) {
			if (BoltNetwork.IsConnected && CNC) CustomPhotonNetwork.DisableReaction(CNC.entity);
			if (destrParticlesInstanced == false) {
				if (DestroyedParticles && SettingsManager.Instance.vid_otherEffects.isOn)
					Destroy(Instantiate(DestroyedParticles, particlesOnColliderPosition ? transform.TransformPoint(thisCollider.offset) : transform.position, Quaternion.identity).gameObject, 1);
				if (DestroyedParticles2 && SettingsManager.Instance.vid_otherEffects.isOn)
					Destroy(Instantiate(DestroyedParticles2, particlesOnColliderPosition ? transform.TransformPoint(thisCollider.offset) : transform.position, Quaternion.identity).gameObject, 50);
				destrParticlesInstanced = true;
			}
		}
	}

	/// <summary>
	/// containerDestrEffect triples the damage. A non-owner peer only refreshes the HP state and
	/// never enters the death branch unless its hp has already reached zero.
	/// </summary>
	public void SetDamagePrivat(float dmg, bool notPlayerDamage = false, bool containerDestrEffect = false) {
		Collider2D thisCollider = GetComponent<Collider2D>();

		if (containerDestrEffect) dmg *= 3F;

		if (!BoltNetwork.IsConnected || (CNC && CNC.entity.IsAttached && CNC.entity.IsOwner))
			hp -= dmg;

		CNC?.UpdateStateHP();

		if (hp <= 0) {
			if (!BoltNetwork.IsConnected || (CNC.entity.IsAttached && CNC.entity.IsOwner)) {
				// Child Bolt entities, such as stuck arrows, are unparented before this object is
				// destroyed. Those owned by this peer are then network-destroyed, walking the
				// array backwards.
				if (BoltNetwork.IsConnected && transform.GetComponentsInChildren<BoltEntity>().Length > 1) {
					BoltEntity[] gos = transform.GetComponentsInChildren<BoltEntity>();
					for (int i = gos.Length - 1; i >= 0; i--) {
						if (gos[i] != GetComponent<BoltEntity>() && gos[i].IsAttached) {
							gos[i].transform.SetParent(null);
							if (gos[i].IsOwner) BoltNetwork.Destroy(gos[i].gameObject);
						}
					}
				}

				if (!BoltNetwork.IsConnected || (CNC.entity.IsAttached && CNC.entity.IsOwner)) {
					if (SFXController.Instance) {
						if (DestroySoundsArray != null && DestroySoundsArray.Length > 0)
							SFXController.Instance.PlaySFX(DestroySoundsArray, transform.position);
						else SFXController.Instance.PlaySFX(DestroySound, transform.position);
					}

					if (explRange > 0) {
						// AttackDebuff is applied through AddPoison to every Creature found in the
						// circle.
						foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position, explRange)) {
							if (col.TryGetComponent<Creature>(out Creature cr)) {
								cr.AddPoison(AttackDebuff);
							}
						}
					}

					if (droped != null && droped.Count > 0) {
						GM.CreateLoot(droped, transform.position);
					}

					// Persisted destruction counters; reaching 50 unlocks an achievement.
					if (coffin) {
						FileBasedPrefs.SetInt("coffins", FileBasedPrefs.GetInt("coffins", 0) + 1);
						if (SteamManager.Initialized && FileBasedPrefs.GetInt("coffins", 0) >= 50)
							SteamStatsAndAchievements.UnlockAchievement("YOUR_ACHIEVEMENT_ID_COFFINS");
					}

					if (hide) {
						if (CameraController.Instance && CameraController.Instance.cam)
							GM.GetComponent<PopupTextManager>().CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), SmartLocalization.LanguageManager.Instance.GetTextValue("hidenObject"), new Color(0.6F, 0.1F, 0.8F), 1.25F);
						FileBasedPrefs.SetInt("hiddenDesr", FileBasedPrefs.GetInt("hiddenDesr", 0) + 1);
						if (SteamManager.Initialized && FileBasedPrefs.GetInt("hiddenDesr", 0) >= 50)
							SteamStatsAndAchievements.UnlockAchievement("YOUR_ACHIEVEMENT_ID_HIDDEN");
					}

					// Unlike DamageReaction, these particles go through
					// CustomPhotonNetwork.Instantiate.
					if (destrParticlesInstanced == false) {
						if (DestroyedParticles && SettingsManager.Instance.vid_otherEffects.isOn)
							Destroy(CustomPhotonNetwork.Instantiate(DestroyedParticles, particlesOnColliderPosition ? transform.TransformPoint(thisCollider.offset) : transform.position, Quaternion.identity).gameObject, 1);
						if (DestroyedParticles2 && SettingsManager.Instance.vid_otherEffects.isOn)
							Destroy(CustomPhotonNetwork.Instantiate(DestroyedParticles2, particlesOnColliderPosition ? transform.TransformPoint(thisCollider.offset) : transform.position, Quaternion.identity).gameObject, 50);
						destrParticlesInstanced = true;
					}

					if (DestroyedSpawnObjects && UnityEngine.Random.value < destrSpawnObj_chance) {
						for (int i = 0; i < destrSpawnObj_count; i++) {
							// The offset on each axis is within ±destrSpawnObj_range, and the
							// extra rotation is a whole-degree roll multiplied by the range, so a
							// range of 0 spawns every object on the container with its rotation.
							Vector3   delta    = new Vector3(UnityEngine.Random.Range(-1F, 1F) * destrSpawnObj_range, UnityEngine.Random.Range(-1F, 1F) * destrSpawnObj_range, 0);
							GameObject spawned = CustomPhotonNetwork.Instantiate(DestroyedSpawnObjects, transform.position + delta, Quaternion.Euler(0, 0, transform.rotation.eulerAngles.z + UnityEngine.Random.Range(0, 360) * destrSpawnObj_range));
							// Spawned mobs are registered with GameManager once. Anything else is
							// destroyed after 13–16 seconds, because the integer Range excludes
							// 17.
							if (spawned.GetComponent<AIController>()) {
								if (GameManager.Instance && !GameManager.Instance.mobsAI.Contains(spawned.GetComponent<AIController>())) {
									GameManager.Instance.mobsAI.Add(spawned.GetComponent<AIController>());
									spawned.GetComponent<Mob>().uncheckInGM = true;
									GameManager.Instance.mobsGoAlt.Add(spawned);
								}
							}
							else Destroy(spawned, UnityEngine.Random.Range(13, 17));
						}
					}

					// With DestroyParent, the parent is removed instead of this object, and a
					// DestroyWall_Beam on it is notified first.
					if (DestroyParent && transform.parent != null) {
						if (transform.parent.gameObject.TryGetComponent<DestroyWall_Beam>(out DestroyWall_Beam dWall_Beam))
							dWall_Beam.DestroyVoid();
						if (BoltNetwork.IsConnected && CNC.entity && CNC.entity.IsAttached)
							BoltNetwork.Destroy(transform.parent.gameObject);
						else Destroy(transform.parent.gameObject);
					}
					else if (BoltNetwork.IsConnected && CNC.entity && CNC.entity.IsAttached)
						BoltNetwork.Destroy(gameObject);
					else Destroy(gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Only the owner of the entity, or an offline game, rolls loot. int1 adds up the value given
	/// out until it reaches price. When coins exist, each pass has a 0.45 − itemDropMod chance of
	/// taking the coin branch, which always adds price/10 and then skips the item roll; for
	/// example, price 200 adds 20 per coin pass. Without coins, each pass adds price*0.1 before the
	/// item roll.
	/// </summary>
	void GenerateLoot() {
		if (EDITOR_OBJECT) return;
		if (BoltNetwork.IsConnected && CNC != null) {
			if (!CNC.entity.IsAttached || !CNC.entity.IsOwner)
				return;
		}

		if (itemsList.Count > 0 || coinsDrop.Count > 0) {
			int int1          = 0;
			int coinsDropped  = 0;
			int trashDropped  = 0;
			int otherDropped  = 0;
			List<int> numbers = new List<int>();
			while (int1 < price) {
				if (coinsDrop.Count > 0) {
					if (UnityEngine.Random.value < 0.45F - itemDropMod) {
						int1 += Mathf.FloorToInt(price / 10F);
						if (coinsDrop.Count > 0 && UnityEngine.Random.value < 0.35F) {
							// At the coin cap the pass still counts, because price/10 was already
							// added.
							if (coinsDropped >= maxCoins)
								continue;
							int random = coinsDrop.Count == 1 ? 0 : UnityEngine.Random.Range(0, coinsDrop.Count);
							droped.Add(Instantiate(coinsDrop[random], Vector2.zero, Quaternion.identity));
							droped[droped.Count - 1].GetComponent<ItemDrop>().DefInit(false);
							int1 += coinsDrop[random].GetComponent<ItemDrop>().PricePerUnit * coinsDrop[random].GetComponent<ItemDrop>().Value;
							coinsDropped++;
						}
						continue;
					}
				}
				else {
					int1 += Mathf.FloorToInt(price * 0.1F);
				}
				if (itemsList.Count > 0) {
					int random = 0;
					int fail   = 0;
					// Tries up to 25 random indices for an entry whose CanGenerateItem is true. On
					// giving up, it adds 50 to price and the fail count blocks the drop below.
					do {
						if (itemsList.Count == 0 || fail > 24) {
							price += 50;
							break;
						}
						random = itemsList.Count == 1 ? 0 : UnityEngine.Random.Range(0, itemsList.Count);
						fail++;
					} while (itemsList[random] && !itemsList[random].CanGenerateItem());

					try {
						// numbers records accepted equip-type picks; once it is as long as
						// itemsList, no more items are made.
						if (numbers.Count < itemsList.Count && fail <= 24)
							if (UnityEngine.Random.value < 0.35F + itemDropMod || itemDrop100persent) {
								GameObject createdItem = itemsList[random].CreateDrop();
								// The chosen entry is handed to GameManager.RemoveItemFromList
								// right after its drop is created.
								GameManager.RemoveItemFromList(ref itemsList, itemsList[random], true);

								// Equip items, and any item once the trash cap is reached, are
								// kept only if a quarter of their price fits the budget (or drops
								// are forced), maxOtherDrop is not reached, and the item can still
								// generate. For example, a 400-priced item passes a 120 budget,
								// since 100 <= 120. A rejected drop is destroyed and adds
								// price/30.
								if (createdItem.GetComponent<ItemDrop>().effect == ItemDrop.DropEffect.ITEM_EQUIP || trashDropped >= maxTrashDrop) {
									if (itemDrop100persent || createdItem.GetComponent<ItemDrop>().item.Price / 4 <= price) {
										if (otherDropped < maxOtherDrop && createdItem.GetComponent<ItemDrop>().item.CanGenerateItem()) {
				                            int1 += createdItem.GetComponent<ItemDrop>().item.Price;
				                            droped.Add(createdItem);
				                            droped[droped.Count - 1].GetComponent<ItemDrop>().DefInit(false);
				                            numbers.Add(random);
				                            otherDropped++;
			                            }
			                            else {
				                            Destroy(createdItem);
				                            int1 += Mathf.FloorToInt(price / 30F);
			                            }
		                            }
		                            else {
			                            int1 += Mathf.FloorToInt(price * 0.1F);
		                            }
								}
								else {
									// Non-equip drops count as trash and add their full price.
									int1 += createdItem.GetComponent<ItemDrop>().item.Price;
									droped.Add(createdItem);
									droped[droped.Count - 1].GetComponent<ItemDrop>().DefInit(false);
									trashDropped++;
								}
							}
					}
					catch (Exception e) {
						Debug.Log("CREATE ITEM ERROR: " + name  + " (index: " + random + ")\n" + e.Message);
					}
				}
			}

			if (droped != null && droped.Count > 0 && ShowItemsSRs != null && ShowItemsSRs.Length > 0) {
				List<ItemDrop> itemDrop = new List<ItemDrop>();
				foreach (GameObject go in droped) {
					if (go.GetComponentInChildren<ItemDrop>() && go.GetComponentInChildren<ItemDrop>().item != null) {
						itemDrop.Add(go.GetComponentInChildren<ItemDrop>());
					}
				}

				if (itemDrop.Count == 0) {
					NormalizeLootRPC();
					return;
				}

				for (int i = 0; i < ShowItemsSRs.Length; i++) {
					if (i > itemDrop.Count - 1) break;
					ShowItemsSRs[i].sprite = itemDrop[i].item.Icon;
				}
			}
		}
		NormalizeLootRPC();
	}

	/// <summary>
	/// Deactivates every rolled drop so it stays hidden until death hands it to CreateLoot.
	/// </summary>
	public void NormalizeLootRPC() {
		if (EDITOR_OBJECT) return;
		foreach (GameObject go in droped) {
			go.SetActive(false);
		}
	}

	/// <summary>
	/// Each frame it jitters the position by up to ±str, then restores it after the frame ends. It
	/// stops after time seconds or once hp reaches 0.
	/// </summary>
	System.Collections.IEnumerator Shake(float time, float str) {
		if (EDITOR_OBJECT)
			yield break;
		float    next        = Time.time + time;
		Vector2 defPosition = transform.position;
		shaked = true;
		do {
			transform.position = new Vector2(transform.position.x + UnityEngine.Random.Range(-str, str), transform.position.y + UnityEngine.Random.Range(-str, str));
			yield return new WaitForEndOfFrame();
			transform.position = defPosition;
		} while (hp > 0 && Time.time < next);

		shaked = false;
	}

	/// <summary>
	/// Clients in an active dungeon spawn local death particles here if none have been made yet. A
	/// linked Master NPC is made hostile, set to fight, given a mass of 1, and has its interaction
	/// and use button turned off.
	/// </summary>
	private void OnDestroy() {
		if (EDITOR_OBJECT) return;

		if (Application.isPlaying && GameManager.Instance) {
			if (BoltNetwork.IsConnected && BoltNetwork.IsClient && DungeonNetworkManager.Instance.state.DungIsActive && destrParticlesInstanced == false) {
				if (DestroyedParticles && SettingsManager.Instance.vid_otherEffects.isOn)
					Destroy(Instantiate(DestroyedParticles, transform.position, Quaternion.identity).gameObject, 1);
				if (DestroyedParticles2 && SettingsManager.Instance.vid_otherEffects.isOn)
					Destroy(Instantiate(DestroyedParticles2, transform.position, Quaternion.identity).gameObject, 50);
				destrParticlesInstanced = true;
			}

			if (Master != null) {
				if (!BoltNetwork.IsConnected || DungeonNetworkManager.Instance.state.DungIsActive) {
					Master.faction  = c.Factions.HumanNoFriendly;
					Master.GetComponent<AIController>().OverlapTargets(false);
					Master.atFight = true;
					Master.GetComponent<Rigidbody2D>().mass = 1;
					if (Master.GetComponentInChildren<UsableObject>() && GM) {
						Master.GetComponentInChildren<IUO>().enabled = false;
						if (GM.UseButton) GM.UseButton.gameObject.SetActive(false);
					}
				}
			}
		}
	}
}

/// <summary>
/// One threshold for swapping the container sprite as hp falls.
/// </summary>
[Serializable]
public class DamageSprites {
	public int    hp;
	public Sprite sprite;
}
