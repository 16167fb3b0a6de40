/*
 * Implements class skills on the shared controller. These include the berserker dash and specials,
 * and the wizard and necromancer casts that WizEvent dispatches by index: 0 fires a projectile, 1
 * runs the strength skill, 2 runs the special. Stamina (ST_cur) works as the mana pool: each skill
 * checks it, subtracts its cost, and calls NoMana when it is too low. WizSpecial handles press and
 * release of the special button. Dark sphere runs directly from there, while heal and inferno only
 * set the "WizHeal" trigger; their effects live in WizEvent's index 2 branch. AI controllers skip
 * all of this and delegate to their own MagicEvent or RunAttackEvent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using Bolt;
using MoreMountains.NiceVibrations;

public partial class Controller : MonoBehaviour {

	/// <summary>
	/// Dashes at 35 units per second until the squared distance to the target is 0.05 or less
	/// (about 0.22 units). It then damages enemies along the path and the target itself and costs 7
	/// stamina. The field bersMoveToTargetCoroutine is cleared on both exits.
	/// </summary>
	private IEnumerator BersMoveToTargetCoroutine(Transform target) {
		GameManager.Instance.UseButton.gameObject.SetActive(false);
		BersMoveToTargetTrail.SetActive(true);
		// Start point, facing and length are captured before moving, because the path raycast is
		// cast only after the dash ends.
		var startPosition = transform.position;
		Vector3 direction = transform.right;
		float distance = Vector2.Distance(target.transform.position, transform.position);
		Destroy(Instantiate(rollParticles, transform.position, transform.rotation), 1.0f);
		// The own collider is off for the whole dash and is switched back on in both the
		// destroyed-target exit and the normal finish.
		GetComponent<Collider2D>().enabled = false;
		// Including target == null in the condition lets the body's null check run instead of
		// reading the position of a destroyed target.
		while (target == null || (target.position - transform.position).sqrMagnitude > 0.05f) {
			if (target == null) {
				GetComponent<Collider2D>().enabled = true;
				bersMoveToTargetCoroutine = null;
				yield break; // break 이후 DisableBersTrail을 실행시키지 않는걸로..
			} else {
				// MoveTowards never overshoots, so the loop ends by reaching the 0.05 threshold
				// rather than oscillating.
				transform.position = Vector2.MoveTowards (transform.position, target.position, Time.deltaTime * 35); //dash speed
				yield return new WaitForEndOfFrame ();
			}
		}
		GetComponent<Collider2D>().enabled = true;
		// The ray uses the facing captured at the start, not the direction to the target, and only
		// hits layers in the targets mask.
		var hits = Physics2D.RaycastAll(startPosition, direction, distance, targets);
		foreach (var hit in hits) {
			if (hit.transform == transform) {
				continue;
			}
			// The target is skipped here because it takes its own larger hit below.
			if (hit.transform == target) {
				continue;
			}
			if (hit.transform.GetComponent<Creature>() && (hit.transform.GetComponent<Creature>().faction != _creature.faction)) {
				// Path damage is (Damage × attackDamageMod + WeaponDamage for players only) × (0.5
				// + 0.03 × bersStrAtck2). For example, base 20 with bersStrAtck2 = 10 gives 20 ×
				// 0.8 = 16.
				hit.transform.GetComponent<Creature>().SetDamage((_creature.Damage * attackDamageMod + ( this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * (0.5f + 0.03f * bersStrAtck2), 1, this is AIController, this);
			}
		}

		// The target takes (1 + 0.05 × bersStrAtck2), so 1.5× at rank 10, and it also receives the
		// weapon's effects, which path hits do not.
		target.GetComponent<Creature>().SetDamage(
			(_creature.Damage * attackDamageMod + ( this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * (1 + 0.05f * bersStrAtck2), 1, this is AIController, this, true, false, null, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
		Destroy(Instantiate(rollParticles, transform.position, transform.rotation), 1.0f);
		_creature.ST_cur -= 7;
		// The field is cleared before the wait, so the trail stays visible 0.2 s after the dash
		// has already counted as finished.
		bersMoveToTargetCoroutine = null;
		yield return new WaitForSeconds(0.2f);
		DisableBersTrail();
	}
	public void DisableBersTrail() {
		BersMoveToTargetTrail.SetActive(false);
	}
	public void CheckBerserkerSpecials(float hp_max) {
		_creature.CheckBerserkerSpecials(hp_max);
	}
	/// <summary>
	/// Heals ceil(hpMax × (0.05 + 0.01 × bersSpec3)), doubled on a crit with chance 0.08 + 0.02 ×
	/// bersSpec3. For example, hpMax 200 and bersSpec3 5 give 20 HP, or 40 with an 18% chance.
	/// </summary>
	public void BersSpecAddHP(float hpMax)
	{
		var skillHP = Mathf.CeilToInt(hpMax * (0.05f + bersSpec3 * 0.01f));
		var isCritical = UnityEngine.Random.value < 0.08f + bersSpec3 * 0.02f;
		_creature.HP_cur += isCritical ? skillHP * 2 : skillHP;
		PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), "+" + (isCritical ? skillHP * 2 : skillHP), Color.green, 1.0f);
	}
	/// <summary>
	/// Only a press fires the "hunterSpec" trigger; a release does nothing.
	/// </summary>
	public void BersSpecFunction(bool press) {
		if (press) {
			anim.SetTrigger("hunterSpec");
		}
	}
	/// <summary>
	/// Requires more than 10 stamina but subtracts none here. Each case builds a Buff from its
	/// template and raises value and time by rank, then resets timeReal to the new duration. For
	/// example, bersSpec1 5 adds 0.05 value and 1 s. An unknown skill returns silently, without
	/// NoMana.
	/// </summary>
	void BersSpec() {
		if (_creature.ST_cur > 10) {
			Buff effect;
			switch (bersSkill_Special) {
				case BerserkerSkillsSpecial.bersSpecAngry:
					effect = new Buff(BersRage);
					effect.value += bersSpec1 * 0.01f;
					effect.time += bersSpec1 * 0.2f;
					effect.timeReal = effect.time;
					break;
				case BerserkerSkillsSpecial.bersSpecMad:
					effect = new Buff(BersCombatMad);
					effect.value += bersSpec2 * 0.02f;
					effect.time += bersSpec2 * 0.2f;
					effect.timeReal = effect.time;
					break;
				case BerserkerSkillsSpecial.bersSpecBloodHP:
					effect = new Buff(BersVampHP);
					effect.time += bersSpec3 * 0.3f;
					effect.timeReal = effect.time;
					break;
				default:
					return;
			}
			_creature.AddEffect(effect, true);
		} else {
			NoMana();
		}
	}
	public void WizEvent(int index) {
		// shieldST lowers the cost of the strength and special casts and raises the heal amount.
		// For example, attackSTPrice 5 with DamageDefence 0.2 gives shieldST 1, so a strength cast
		// costs (5 − 1) × 3 = 12.
		float shieldST = 0;
		if (_creature is Character && ((Character)_creature) && (((Character)_creature).Shield != null)) {
			shieldST = _creature.attackSTPrice * ((Character)_creature).Shield.DamageDefence;
		}
		// AI casters only play magic effects or a run attack; the player cost and skill logic
		// below never runs for them.
		if (this is AIController) {
			if ((((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.USE_MAGIC_DEBUFF)) ||
			    (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.USE_MAGIC_BUFF))) {
				((AIController)this).MagicEvent();
				Destroy(Instantiate(healParticles, myTransform.position, Quaternion.identity), 2f);
				if (_creature.MagicCastSounds != null && _creature.MagicCastSounds.Length > 0) {
					SFXController.Instance.PlaySFX(_creature.MagicCastSounds, SFXController.Instance.transform.position);
				} else {
					SFXController.Instance.PlaySFX(_creature.WizHealSound, SFXController.Instance.transform.position);
				}
			} else {
				if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.RUN_ATTACK)) {
					((AIController)this).RunAttackEvent();
				} else {
					// An AI with none of the three behaviors ignores the event.
					return;
				}
			}
		} else {
			// Below 1.5 stamina, projectile damage drops to 40% (_attackDamageMod).
			float _attackDamageMod = 1;
			if (_creature.ST_cur < 1.5f) {
				_attackDamageMod = 0.4f;
			}
			if (_creature is Character && ((Character)_creature).charClass == CharacterClasses.NECROM) {
				// Necromancer casts act only while controlled; a non-controlled necromancer
				// returns here before any index is handled.
				if (!controlled) {
					return;
				}
				if (index == 0) {
					// The arrow prefab tier comes from necrSpAtck1: 0–9 gives 0, 10–19 gives 1,
					// and 20 or more gives 2. Damage grows 2% per rank.
					if (NecroSPD == NecromSkillSpeed.necrSpdArrows) {
						int ind = 0;
						if (necrSpAtck1 >= 20) {
							ind = 2;
						} else if (necrSpAtck1 >= 10) {
							ind = 1;
						}
						// photonArrowSpawn chooses a networked spawn by prefab name over a local
						// Instantiate; the same pattern repeats for every projectile below.
						GameObject newArrow = photonArrowSpawn ? CustomPhotonNetwork.Instantiate(necroArrows[ind].name, myTransform.position + myTransform.right / 2, Quaternion.identity) : Instantiate(necroArrows[ind], myTransform.position + myTransform.right / 2, Quaternion.identity);
						newArrow.GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, (
							(_creature.Damage * attackDamageMod * (1 + 0.02f * necrSpAtck1) + ( this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * _attackDamageMod), attackStunningMod, 1, _creature is Character ? ((Character)_creature).CriticalChance : 1f, stealthDamageMod, 0f, 1, SFXController.Instance, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
						// Debuff chance is 3 + 0.5 × necrSpAtck1, so rank 10 gives 8.
						newArrow.GetComponent<ArrowController>().debuffChance = 3 + 0.5f * necrSpAtck1;
					} else if (NecroSPD == NecromSkillSpeed.necrSpdSoul) {
						GameObject newArrow = photonArrowSpawn ? CustomPhotonNetwork.Instantiate(necroSoul.name, myTransform.position + myTransform.right / 2, Quaternion.identity) : Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity);
						newArrow.GetComponentInChildren<ArrowController>().Init(myTransform.right, _creature.faction, ((_creature.Damage * attackDamageMod * (1 + 0.03f * necrSpAtck3) + ( this is PlayerController ? ((Character)_creature).WeaponDamage : 0))) * _attackDamageMod, attackStunningMod, 1, _creature is Character ? ((Character)_creature).CriticalChance : 1f, stealthDamageMod, 1.4f, 1, SFXController.Instance, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
						// Only at exactly rank 25 do two extra souls fly at ±0.15 up with 40%
						// damage. Ranks 12–24 add a single soul at a random angle with 65% damage.
						if (necrSpAtck3 == 25) {
							GameObject newArrow2 = photonArrowSpawn ? CustomPhotonNetwork.Instantiate(necroSoul.name, myTransform.position + myTransform.right / 2, Quaternion.identity) : Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity);
							newArrow2.GetComponentInChildren<ArrowController>().Init(myTransform.right + myTransform.up * 0.15f, _creature.faction, ((_creature.Damage * attackDamageMod * (1 + 0.03f * necrSpAtck3) + ( this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * 0.4f) * _attackDamageMod, attackStunningMod, 1, _creature is Character ? ((Character)_creature).CriticalChance : 1f, stealthDamageMod, 1f, 1, SFXController.Instance, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
							GameObject newArrow3 = photonArrowSpawn ? CustomPhotonNetwork.Instantiate(necroSoul.name, myTransform.position + myTransform.right / 2, Quaternion.identity) : Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity);
							newArrow3.GetComponentInChildren<ArrowController>().Init(myTransform.right - myTransform.up * 0.15f, _creature.faction, ((_creature.Damage * attackDamageMod * (1 + 0.03f * necrSpAtck3) + ( this is PlayerController ? ((Character)_creature).WeaponDamage : 0))) * 0.4f * _attackDamageMod, attackStunningMod, 1, _creature is Character ? ((Character)_creature).CriticalChance : 1f, stealthDamageMod, 1f, 1, SFXController.Instance, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
						} else if (necrSpAtck3 >= 12) {
							GameObject newArrow2 = photonArrowSpawn ? CustomPhotonNetwork.Instantiate(necroSoul.name, myTransform.position + myTransform.right / 2, Quaternion.identity) : Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity);
							newArrow2.GetComponentInChildren<ArrowController>().Init(myTransform.right + myTransform.up * UnityEngine.Random.Range(-.1f, .1f) * 3, _creature.faction, ((_creature.Damage * attackDamageMod * (1 + 0.03f * necrSpAtck3) + ( this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * 0.65f) * _attackDamageMod, attackStunningMod, 1, _creature is Character ? ((Character)_creature).CriticalChance : 1f, stealthDamageMod, 1.3f, 1, SFXController.Instance, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
						}
					}
					// Either necromancer projectile costs 2 stamina, subtracted after spawning.
					_creature.ST_cur -= 2;
				}
				if (index == 2) {
					// The pet needs at least 16 stamina; below that only NoMana runs.
					if (_creature.ST_cur >= 16) {
						Necr_SpawnPet();
						return;
					}
					NoMana();
				}
			} else {
				if (index == 0) {
					if (!controlled) {
						return;
					}
					// The projectile cast needs more than 1 stamina and costs 2. Non-wizards, and
					// wizards with the fire speed skill, throw a fireball with +5% damage per
					// wizSpAtck1.
					if (_creature.ST_cur > 1) {
						_creature.ST_cur -= 2;
						if (!(_creature is Character) || (((Character)_creature).charClass != CharacterClasses.WIZARD || wizardSkill_Speed == WizardSkillsSpeed.speedWizFire)) {
							GameObject newArrow = photonArrowSpawn ? CustomPhotonNetwork.Instantiate(fireball.name, myTransform.position + myTransform.right / 2, Quaternion.identity) : Instantiate(fireball, myTransform.position + myTransform.right / 2, Quaternion.identity);
							newArrow.GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, ((_creature.Damage * attackDamageMod * (1 + 0.05f * wizSpAtck1) + ( this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * _attackDamageMod), attackStunningMod, 1, _creature is Character ? ((Character)_creature).CriticalChance : 1f, stealthDamageMod, 1.5f, 1, SFXController.Instance, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
						} else {
							if (wizardSkill_Speed == WizardSkillsSpeed.speedWizLightball) {
								GameObject newArrow = photonArrowSpawn ? CustomPhotonNetwork.Instantiate(lightball.name, myTransform.position + myTransform.right / 2, Quaternion.identity) : Instantiate(lightball, myTransform.position + myTransform.right / 2, Quaternion.identity);
								// 2 + floor(wizSpAtck2 / 2) is passed in two count arguments, so
								// rank 5 gives 4.
								newArrow.GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, ((_creature.Damage * attackDamageMod * (1 + 0.05f * wizSpAtck2) + ( this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * _attackDamageMod), attackStunningMod, 2 + Mathf.FloorToInt(wizSpAtck2 / 2), _creature is Character ? ((Character)_creature).CriticalChance : 1f, stealthDamageMod, 2f, 2 + Mathf.FloorToInt(wizSpAtck2 / 2), SFXController.Instance, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
							} else {
								if (wizardSkill_Speed == WizardSkillsSpeed.speedWizLightblade) {
									// The light blade spawns at a quarter offset instead of half,
									// closer to the caster.
									GameObject newArrow = photonArrowSpawn ? CustomPhotonNetwork.Instantiate(lightsword.name, myTransform.position + myTransform.right / 4, Quaternion.identity) : Instantiate(lightsword, myTransform.position + myTransform.right / 4, Quaternion.identity);
									newArrow.GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, ((_creature.Damage * attackDamageMod * (1 + 0.05f * wizSpAtck3) + ( this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * _attackDamageMod), attackStunningMod, 10, _creature is Character ? ((Character)_creature).CriticalChance : 1f, stealthDamageMod, 0f, 1, SFXController.Instance, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
								}
							}
						}
					} else {
						NoMana();
					}
				} else if (index == 1) {
					if (wizardSkill_Strength == WizardSkillsStrength.strengthWizShield) {
						// The shield toggles at no stamina cost and without the controlled check.
						wizShield.SetActive(!wizShield.activeInHierarchy);
						SFXController.Instance.PlaySFX(_creature.WizShieldSound, SFXController.Instance.transform.position);
					} else if (_creature.ST_cur > (_creature.attackSTPrice - shieldST) * 3) {
						if (!controlled) {
							return;
						}
						if (wizardSkill_Strength == WizardSkillsStrength.strengthWizControl) {
							Transform bestTarget = null;
							float bestDistance = 99;
							// Mind control scans a 4-unit circle for AI creatures of another
							// faction. A creature qualifies if the caster's lvl + 2 × wizStrAtck1
							// reaches its level, or on a random roll of 3% + 1% per rank. It must
							// also be a normal-priority mob with no obstacle in between.
							Collider2D[] aroundTargets = Physics2D.OverlapCircleAll(myTransform.position, 4f);
							foreach (Collider2D tr in aroundTargets) {
								if (tr.GetComponent<AIController>()) {
									if (tr.GetComponent<Creature>().faction != _creature.faction) {
										if (((_creature.lvl + wizStrAtck1 * 2) >= tr.GetComponent<Creature>().lvl) || (Random.value < 0.03f + wizStrAtck1 * 0.01f)) {
											if (tr.GetComponent<Mob>()?.mobPriority == Mob.MobPriority.normal) {
												if (!ObstacleToTarget(tr.transform.position, true)) {
													// The highest level wins and ties go to the nearer
													// creature. A candidate replaces the current best
													// only if it has a higher level, or the same level
													// and a smaller squared distance. The first
													// candidate always replaces, so the starting 99 is
													// never compared.
													if (bestTarget != null && bestTarget.GetComponent<Creature>().lvl >= tr.GetComponent<Creature>().lvl) {
														if (bestTarget.GetComponent<Creature>().lvl != tr.GetComponent<Creature>().lvl) {
															continue;
														}
														if (!((myTransform.position - tr.transform.position).sqrMagnitude < bestDistance)) {
															continue;
														}
													}
													bestDistance = (myTransform.position - tr.transform.position).sqrMagnitude;
													bestTarget = tr.transform;
												}
											}
										}
									}
								}
							}
							if (bestTarget != null) {
								// Stamina is spent only when a target was found. A previously
								// controlled mob is released first, because only one is held at a
								// time.
								_creature.ST_cur -= (_creature.attackSTPrice - shieldST) * 3;
								GameObject newParticle = Instantiate(controlParticles, bestTarget.position, Quaternion.identity);
								newParticle.transform.SetParent(bestTarget);
								SFXController.Instance.PlaySFX(_creature.WizCntrlSound, SFXController.Instance.transform.position);
								if (controlledMob != null) {
									controlledMob._creature.BoltEntityCreature.SendEvent_SetAsControlled(false, 0, null);
									controlledMob.ControllOff();
								}
								controlledMob = bestTarget.GetComponent<AIController>();
								if (BoltNetwork.IsConnected) {
									// Control lasts 8 + wizStrAtck1 seconds; the same value feeds
									// the network event, the AI, and the caster's ctrl_effect
									// timer.
									controlledMob._creature.BoltEntityCreature.SendEvent_SetAsControlled(true, 8f + (float)wizStrAtck1, this._creature.BoltEntityCreature.entity);
								}
								controlledMob.Control(newParticle.transform, 8f + wizStrAtck1, transform);
								GameManager.Instance.PetUI.AddCompanion(controlledMob._creature, ctrl_icon);
								ctrl_effect.time = 8f + (float)wizStrAtck1;
								ctrl_effect.timeReal = 8f + (float)wizStrAtck1;
								_creature.AddEffect(ctrl_effect, true);
							} else {
								// On failure, the popup is shown locally and also sent as a
								// network event.
								PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(myTransform.position), SmartLocalization.LanguageManager.Instance.GetTextValue("ui_fail"), Color.red, 1f);
								GlobalEventListener_Dungeon.SendEvent_ShowPopup(myTransform.position, SmartLocalization.LanguageManager.Instance.GetTextValue("ui_fail"), "", Color.red);
							}
						} else if (wizardSkill_Strength == WizardSkillsStrength.strengthWizDeadExplosion) {
							_creature.ST_cur -= (_creature.attackSTPrice - shieldST) * 3;
							// The pool is copied with ToArray before iterating.
							GameObject[] bloods = BloodManager.Instance.bloodsPool.ToArray();
							float poisDist = 12 + wizStrAtck2 * 2;
							foreach (GameObject blood in bloods) {
								if (blood && blood.activeInHierarchy) {
									// poisDist is compared with a squared distance, so the real
									// radius is its square root: rank 2 gives 16, which is 4
									// units.
									if ((blood.transform.position - myTransform.position).sqrMagnitude < poisDist) {
										if (blood.GetComponent<PoisonTrigger>()) {
											float rnd1 = Random.Range(0.0f, 0.5f);
											float rnd2 = Random.Range(0f, 0.2f);
											// Each cast flips wizPoison, so casts alternate
											// between turning blood into poison (green tint) and
											// back to harmless (red tint), and the change is
											// synced when Bolt is connected.
											if (wizPoison) {
												blood.GetComponent<SpriteRenderer>().color = new Color(rnd2, 1 - rnd1, rnd2, Random.Range(0.75f, 1));
												((PoisonTrigger)blood.GetComponent<PoisonTrigger>()).UsePoisoning = true;
												if (BoltNetwork.IsConnected) {
													blood.GetComponent<BloodPhotonController>().SendChangeBloodEvent(true);
												}
											} else {
												blood.GetComponent<SpriteRenderer>().color = new Color(1 - rnd2, .3f - rnd2, .3f - rnd2, Random.Range(0.6f, 1));
												((PoisonTrigger)blood.GetComponent<PoisonTrigger>()).UsePoisoning = false;
												if (BoltNetwork.IsConnected) {
													blood.GetComponent<BloodPhotonController>().SendChangeBloodEvent(false);
												}
											}
										}
									}
								}
							}
							wizPoison = !wizPoison;
						}
					} else if (controlled) {
						NoMana();
					}
				} else if (index == 2) {
					if (wizardSkill_Special == WizardSkillsSpecial.heal) {
						// Heal needs 4 × the shield-adjusted cost but spends it only when HP is
						// below max. It restores attackSTPrice + shieldST + wizStrAtck3; for
						// example, 5 + 1 + 3 = 9 HP.
						if (_creature.ST_cur >= (_creature.attackSTPrice - shieldST) * 4) {
							if (_creature.HP_cur < _creature.HP_max) {
								Destroy(Instantiate(healParticles, myTransform.position, Quaternion.identity), 2f);
								SFXController.Instance.PlaySFX(_creature.WizHealSound, SFXController.Instance.transform.position);
								_creature.ST_cur -= (_creature.attackSTPrice - shieldST) * 4;
								_creature.HP_cur += _creature.attackSTPrice + shieldST + wizStrAtck3;
								PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(myTransform.position), "+" + (int)(_creature.attackSTPrice + shieldST + wizStrAtck3) + "HP", Color.green, 1f);
							}
						} else {
							NoMana();
						}
					} else if (wizardSkill_Special == WizardSkillsSpecial.inferno) {
						// Inferno needs more than 2 × the cost. Its radius is 3 + 0.05 × wizSpec1,
						// and creature damage is attackDamage × (1 + 0.1 × wizSpec1).
						if (_creature.ST_cur > (_creature.attackSTPrice - shieldST) * 2) {
							_creature.ST_cur -= (_creature.attackSTPrice - shieldST) * 2;
							GameObject newParticle = Instantiate(fireExpl, myTransform.position, Quaternion.identity);
							newParticle.transform.SetParent(myTransform);
							Destroy(newParticle, 1f);
							Collider2D[] finalTargets = Physics2D.OverlapCircleAll(myTransform.position, (3f + 0.05f * wizSpec1));
							foreach (Collider2D tr in finalTargets) {
								// The else-if chain gives each collider at most one outcome:
								// creature, then destructible container, then ActivateOnAttack,
								// each with its own obstacle check.
								if (tr.GetComponent<Creature>() && (tr.GetComponent<Creature>().faction != _creature.faction) && (!ObstacleToTarget(tr.transform.position, true))) {
									tr.GetComponent<Creature>().SetDamage(_creature.attackDamage * (1 + 0.1f * wizSpec1), 1, false, this, false, false, null, _creature as Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
								} else if (tr.GetComponent<Container>() && !ObstacleToTarget(tr.transform.position, false) && tr.GetComponent<Container>().canBeDestroyedByTrap) {
									tr.GetComponent<Container>().SetDamage(_creature.attackDamage, false, false, _creature.BoltEntityCreature?.entity);
								} else if (tr.GetComponent<ActivateOnAttack>() && !ObstacleToTarget(tr.transform.position, true)) {
									tr.GetComponent<ActivateOnAttack>().SetDamage(_creature);
								}
							}
							CameraController.Instance.Stop();
							// Haptics fire only when the settings manager exists and its vibration
							// toggle is on.
							if (SettingsManager.Instance && SettingsManager.Instance.main_vibration.isOn) {
								MMVibrationManager.Haptic(HapticTypes.MediumImpact, false, false, null);
							}
							CameraController.Instance.Shake(0.2f, 0.35f, false);
							if (_creature.ExplosionSound) {
								SFXController.Instance.PlaySFX(_creature.ExplosionSound, SFXController.Instance.transform.position);
							}
						} else {
							if (controlled) {
								NoMana();
							}
						}
					}
				}
			}
		}
	}

	public void WizSpecial(bool press) {
		float shieldST = 0;
		if (_creature is Character && ((Character)_creature) && (((Character)_creature).Shield != null)) {
			shieldST = _creature.attackSTPrice * ((Character)_creature).Shield.DamageDefence;
		}
		// A press is ignored while staing is 0, but a release still passes, so dark sphere can
		// always be switched off.
		if (staing == 0 & press) {
			return;
		}
		if (wizardSkill_Special == WizardSkillsSpecial.darkSphere) {
			bool state = press;
			// Dark sphere is held down. A press needs 3.5 stamina and takes 1.5 up front. While it
			// is active, speed drops to 0.1 and regeneration is zeroed, and FireTimedDamage runs
			// every 0.35 s.
			if (press && _creature.ST_cur < 3.5f) {
				state = false;
				NoMana();
			}
			darkFlame.SetActive(state);
			anim.SetBool("WizSpecial", state);
			if (press && _creature.ST_cur >= 3.5f) {
				_creature.ST_cur -= 1.5f;
				speed_mod = 0.1f;
				_creature.ST_reg = 0;
				_wizFireCoroutine = FireTimedDamage(0.35f);
				StartCoroutine(_wizFireCoroutine);
			} else if (!press) {
				// A release restores speed 1 and sets regeneration to a fixed 4, whatever it was
				// before the press.
				speed_mod = 1f;
				_creature.ST_reg = 4;
				if (_wizFireCoroutine != null) {
					StopCoroutine(_wizFireCoroutine);
				}
			}
		} else {
			// Heal and inferno act only on press by setting the trigger; their cost and effect are
			// handled in WizEvent index 2. Heal's trigger fires without a stamina check, while
			// inferno checks its cost first.
			if (press && wizardSkill_Special == WizardSkillsSpecial.heal) {
				anim.SetTrigger("WizHeal");
				Staing(0f);
				return;
			}
			if (press && wizardSkill_Special == WizardSkillsSpecial.inferno) {
				if (_creature.ST_cur > (_creature.attackSTPrice - shieldST) * 2) {
					anim.SetTrigger("WizHeal");
					Staing(0f);
					return;
				}
				NoMana();
			}
		}
	}

	protected void NoMana() {
		// The popup appears only for player controllers, and only on the owning peer or when
		// offline. The same text is broadcast as a network popup.
		if (this is PlayerController) {
			if (!BoltNetwork.IsConnected || _creature.BoltEntityCreature.entity.IsOwner) {
				PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(myTransform.position),
					SmartLocalization.LanguageManager.Instance.GetTextValue("ui_noMP"), Color.cyan, 1.1f);
				GlobalEventListener_Dungeon.SendEvent_ShowPopup(myTransform.position, SmartLocalization.LanguageManager.Instance.GetTextValue("ui_noMP"), "", Color.cyan);
			}
		}
	}
}
