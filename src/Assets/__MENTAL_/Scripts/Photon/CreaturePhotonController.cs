/*
 * Binds a creature (player or mob) to a Bolt entity. Transform, animator, health, stamina, faction
 * and mob stats are replicated through state. Attacks, damage, effects and mind control are sent
 * as events, and each handler here applies them only when they come from another peer. Start
 * unparents nested creatures and marks them for replacement. The server then either attaches the
 * object or spawns a networked copy from Resources and destroys the original, while clients
 * deactivate unattached copies. Attached splits roles: proxies register state callbacks and join
 * the game manager's mob list, and the owner writes attributes on each SimulateOwner step.
 */
using UnityEngine;
using Bolt;

public class CreaturePhotonController : EntityEventListener<ICreatureState>
{
    /// <summary>
    /// Cached in Start, but Attached can run first, so it fetches these again when they are
    /// missing.
    /// </summary>
    Controller ctrl;
    Creature creature;

    /// <summary>
    /// Start also forces this on when the creature begins under a parent.
    /// </summary>
    public bool instantiateOnAwake;

    void Start()
    {
        ctrl = GetComponent<Controller>();
        creature = GetComponent<Creature>();

        if (BoltNetwork.IsConnected)
        {
            // A creature nested in another object is moved to the root and sent down the
            // replacement path. An AI gets autoAddToGM set, and the copy inherits that flag
            // through SetAutoAdd.
            if (transform.parent != null)
            {
                transform.SetParent(null);
                instantiateOnAwake = true;

                if (ctrl is AIController)
                {
                    ((AIController)ctrl).autoAddToGM = true;
                }
            }
        }

        if (BoltNetwork.IsConnected)
        {
            if (entity == null || !entity.IsAttached)
            {
                if (BoltNetwork.IsServer)
                {
                    if (instantiateOnAwake)
                    {
                        if (GetComponent<SavingObject>())
                        {
                            if (BoltNetwork.IsServer)
                            {
                                string fullPath = GetComponent<SavingObject>().path;

                                string[] pat = fullPath.Split('/');

                                // Until Destroy takes effect at the end of the frame, the original
                                // stops simulating physics and colliding with its copy.
                                if (GetComponent<Rigidbody2D>())
                                {
                                    GetComponent<Rigidbody2D>().isKinematic = true;
                                }

                                if (GetComponent<Collider2D>())
                                {
                                    GetComponent<Collider2D>().enabled = false;

                                }

                                // The full saved path is tried first. If nothing loads, only the
                                // last segment is used, for example "Mobs/Forest/Wolf" falls back
                                // to "Wolf".
                                GameObject mobGo = BoltNetwork.Instantiate(Resources.Load<GameObject>(fullPath) ?? Resources.Load<GameObject>(pat[pat.Length - 1]), transform.position, transform.rotation) as GameObject;

                                if (ctrl is AIController)
                                {
                                    mobGo.GetComponent<AIController>().SetAutoAdd(((AIController)ctrl).autoAddToGM);
                                }

                                // These mob settings come from the scene object, not from the
                                // prefab.
                                if (GetComponent<Mob>())
                                {
                                    mobGo.GetComponent<Mob>().autoSetLvl = GetComponent<Mob>().autoSetLvl;
                                    mobGo.GetComponent<Mob>().uncheckInGM = GetComponent<Mob>().uncheckInGM;
                                    mobGo.GetComponent<Mob>().faction = GetComponent<Mob>().faction;
                                    mobGo.GetComponent<Mob>().lockAsTarget = GetComponent<Mob>().lockAsTarget;
                                }
                            }

                            // Without a SavingObject, an instantiateOnAwake creature is neither
                            // replaced nor attached.
                            Destroy(gameObject);
                            return;
                        }
                    }
                    else
                    {
                        BoltNetwork.Attach(gameObject);
                    }
                }
                else
                {
                    // Clients deactivate unattached creatures instead of destroying them.
                    gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Called to initialize the creature's network state.
    /// This is called from the Bolt subsystem and not Unity directly.
    /// </summary>
    public override void Attached()
    {
        if (!ctrl)
        {
            ctrl = GetComponent<Controller>();
        }
        if (!creature)
        {
            creature = GetComponent<Creature>();
        }

        // Replicates the transform and the Animator parameters through state.
        state.SetTransforms(state.CreatureTransform, transform);
        state.SetAnimator(GetComponent<Animator>());

        if (!entity.IsOwner)
        {
            // Characters are skipped here; other proxies run Init once if it has not run yet.
            if (!(creature is Character) && !creature.initialed)
            {
                creature.Init();
            }

            if (creature is Mob)
            {
                // Only Monster and Demons mobs are counted in GameManager, and uncheckInGM opts a
                // mob out.
                if (creature.faction == c.Factions.Monster || creature.faction == c.Factions.Demons)
                {
                    if (!((Mob)creature).uncheckInGM)
                    {
                        GameManager.Instance.mobsGo.Add(gameObject);
                        GameManager.Instance.mobsCount++;
                    }
                }
            }

            // Proxies pull health, stamina and faction whenever Attributes changes. Only mobs also
            // listen for MobStats.
            state.AddCallback("Attributes", GetHealthFromBolt);

            if (creature is Mob)
            {
                state.AddCallback("MobStats", OnGetMobStats);
            }
        }
        else
        {
            if (ctrl is AIController)
            {
                ((AIController)ctrl).SetAutoAdd(((AIController)ctrl).autoAddToGM);
                // With AlwaysAnimate, the owner's AI animator keeps updating even when offscreen,
                // so proxies keep receiving its parameters.
                GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;
            }
        }

        // Tells the controller whether this peer drives the creature.
        ctrl.ChangeControlled(entity.IsOwner);
    }

    public void GetHealthFromBolt()
    {
        // Callbacks that arrive before Init are ignored. Base maxima are set before the current HP
        // and ST.
        if (creature.initialed)
        {
            if (!entity.IsOwner)
            {
                creature.SetBaseStats(state.Attributes.HP_max, state.Attributes.ST_max);
                creature.HP_cur = state.Attributes.HP_cur;
                creature.ST_cur = state.Attributes.ST_cur;
                creature.faction = (c.Factions)state.Faction;
            }
        }
    }

    public override void SimulateOwner()
    {
        if (creature.initialed)
        {
            if (entity.IsOwner)
            {
                // The owner copies its live values into state each step, and proxies read them
                // back in GetHealthFromBolt. Faction is cast to int here and back to the enum
                // there.
                state.Attributes.HP_max = creature.HP_max;
                state.Attributes.HP_cur = creature.HP_cur;
                state.Attributes.ST_max = creature.ST_max;
                state.Attributes.ST_cur = creature.ST_cur;
                state.Faction = (int)creature.faction;
            }
        }
    }

    public void SendEvent_GetDamage(float damage, Controller source = null, ArrowController arrowSource = null, bool showPopup = true)
    {
        // Offline or unattached, nothing is sent. Source and arrow references are kept only if
        // their entities are attached.
        if (BoltNetwork.IsConnected && entity.IsAttached)
        {
            Event_OnGetDamage damageUsed = Event_OnGetDamage.Create(entity, EntityTargets.Everyone);
            damageUsed.Damage = damage;
            if (source && source.GetComponent<BoltEntity>().IsAttached)
            {
                damageUsed.Source = source.GetComponent<BoltEntity>();
            }
            if (arrowSource && arrowSource.BoltEntity.IsAttached)
            {
                damageUsed.ArrowSource = arrowSource.BoltEntity;
            }
            damageUsed.showPopup = showPopup;
            damageUsed.Send();
        }
    }

    public override void OnEvent(Event_OnGetDamage evnt)
    {
        if (evnt.FromSelf == false)
        {
            // Only a non-exploding, attached arrow can stick, and only when the hit leaves the
            // creature alive. With HP_cur 30, a 10-damage arrow is parented under the first child,
            // and a 40-damage one is not.
            if (entity && entity.IsAttached && evnt.ArrowSource && evnt.ArrowSource.transform && evnt.ArrowSource.GetComponentInChildren<ArrowPhotonController>().entity.IsAttached
                && evnt.ArrowSource.GetComponentInChildren<ArrowController>().explOnDestr == false)
            {
                if (evnt.Damage < creature.HP_cur)
                {
                    evnt.ArrowSource.transform.SetParent(transform.GetChild(0));
                }
            }

            // Entity references are turned back into components, and null stays null.
            creature.SetDamageRPC(evnt.Damage, 1, false, (evnt.Source == null) ? null : evnt.Source.GetComponent<Controller>(), false, false, (evnt.ArrowSource == null) ? null : evnt.ArrowSource.GetComponentInChildren<ArrowController>(), sendPopup: evnt.showPopup);

            // The peer that owns or controls the creature writes the new HP into state, so every
            // proxy sees the damage.
            if (entity && entity.IsAttached && entity.IsControllerOrOwner)
            {
                state.Attributes.HP_max = creature.HP_max;
                state.Attributes.HP_cur = creature.HP_cur;
            }
        }
    }

    public void SendEvent_MobStats()
    {
        // Writes the stats into replicated state rather than sending an event. Proxies receive
        // them through the OnGetMobStats callback.
        if (entity.IsAttached && entity.IsOwner && GetComponent<Mob>())
        {
            state.MobStats.Lvl = creature.lvl;
            state.MobStats.Damage = creature.attackDamage;
            state.MobStats.Upgrade = (int)((Mob)creature).upper;
            // Only the x scale is sent, and the receiver applies it to all three axes. A scale of
            // (1.5, 1.2, 1) becomes 1.5 everywhere.
            state.MobStats.Size = creature.transform.localScale.x;            
        }
    }

    public void OnGetMobStats()
    {
        if (BoltNetwork.IsConnected == true)
        {
            // Registered only for Mob creatures, so the Mob casts below hold.
            creature.lvl = state.MobStats.Lvl;
            creature.attackDamage = state.MobStats.Damage;
            ((Mob)creature).upper = (Mob.MobUppers)state.MobStats.Upgrade;
            // An Upgrade of 0 only sets upper and leaves the priority unchanged, without calling
            // UseUppers.
            if (state.MobStats.Upgrade > 0)
            {
                ((Mob)creature).mobPriority = Mob.MobPriority.upper;
                ((Mob)creature).UseUppers();
            }

            transform.localScale = new Vector3(state.MobStats.Size, state.MobStats.Size, state.MobStats.Size);
        }
    }

    public override void OnEvent(Event_SendMobStats evnt)
    {
        if (evnt.FromSelf == false)
        {
            // Applies the same mob stats as OnGetMobStats, but takes them from event fields
            // instead of state.
            creature.lvl = evnt.Level;
            creature.attackDamage = evnt.Damage;
            ((Mob)creature).upper = (Mob.MobUppers)evnt.Upgrade;
            if (evnt.Upgrade > 0)
            {
                ((Mob)creature).mobPriority = Mob.MobPriority.upper;
                ((Mob)creature).UseUppers();
            }
        }
    }

    public void SendEvent_Attack(int index, bool pressed = true)
    {
        if (BoltNetwork.IsConnected)
        {
            AttackEvent_Spd attackSpd = AttackEvent_Spd.Create(entity);
            attackSpd.Pressed = pressed;
            attackSpd.AttackIndex = index;
            attackSpd.Send();
        }
    }

    public override void OnEvent(AttackEvent_Spd evnt)
    {
        if (evnt.FromSelf == false)
        {
            // Any other index is replayed through AttackRPC, and Pressed is used only for this
            // special index.
            if (evnt.AttackIndex == 46) // Necr AttackSpd to health
            {
                ctrl.Necr_AttackSpd_Health(evnt.Pressed);
            }
            else
            {
                ctrl.AttackRPC(evnt.AttackIndex);
            }
        }
    }

    public void SendEvent_AttackStrength(int index, bool pressed)
    {
        if (BoltNetwork.IsConnected)
        {
            AttackEvent_Strength attackStr = AttackEvent_Strength.Create(entity);
            attackStr.Pressed = pressed;
            attackStr.SkillIndex = index;
            attackStr.Send();
        }
    }

    public override void OnEvent(AttackEvent_Strength evnt)
    {
        if (evnt.FromSelf == false)
        {
            // The Character cast means this event only works for player characters.
            PlayerInputManager.Instance.AttackStrChar(evnt.Pressed, (Character)creature);
        }
    }
    
    public void SendEvent_AttackSpecial(bool pressed)
    {
        if (BoltNetwork.IsConnected)
        {
            AttackEvent_Special attackSpec = AttackEvent_Special.Create(entity);
            attackSpec.Pressed = pressed;
            attackSpec.Send();
        }
    }

    public override void OnEvent(AttackEvent_Special evnt)
    {
        if (evnt.FromSelf == false)
        {
            // Replays the block press or release on this peer's copy of the character.
            PlayerInputManager.Instance.BlockCharacter(evnt.Pressed, entity.GetComponent<Character>());
        }
    }

    public void SendEvent_GetBuff(bool buff, int type, float time, string path)
    {
        // The effect travels as a Resources path, and the receiver loads it again.
        if (BoltNetwork.IsConnected && entity.IsAttached)
        {
            Event_CreatureAddEffect buffUsed = Event_CreatureAddEffect.Create(entity);
            buffUsed.Buff = buff;
            buffUsed.EffectType = (int)type;
            buffUsed.Time = time;
            buffUsed.EffPath = path;
            buffUsed.Send();
        }
    }

    public override void OnEvent(Event_CreatureAddEffect evnt)
    {
        if (evnt.FromSelf == false)
        {
            if (evnt.Buff)
            {
                // buff false = debuff
                Buff loadBuff = Resources.Load<Buff>(evnt.EffPath);

                if (loadBuff)
                {
                    // если -1 - это пассивный бафф
                    loadBuff.Passive = evnt.Time == -1;
                    // A time of -1 marks a passive buff, and its time fields keep the asset's own
                    // values.
                    if (!loadBuff.Passive)
                    {
                        loadBuff.time = evnt.Time;
                        loadBuff.timeReal = evnt.Time;
                    }
                    creature.AddEffect(loadBuff, false);
                }
            }
            else
            {
                // Debuffs always take the sent time, and -1 has no special meaning here.
                Debuff loadDebuff = Resources.Load<Debuff>(evnt.EffPath);

                if (loadDebuff)
                {
                    loadDebuff.time = evnt.Time;
                    loadDebuff.timeReal = evnt.Time;
                    creature.AddEffect(loadDebuff, false);
                }
            }
        }
    }

    public void SendEvent_SetAsControlled(bool controlled, float time = 0f, BoltEntity wizard = null)
    {
        if (BoltNetwork.IsConnected)
        {
            // Wizard is the entity that takes control, and time is passed on to
            // AIController.Control.
            Event_CreatureSetAsControlled set = Event_CreatureSetAsControlled.Create(entity);
            set.Controlled = controlled;
            set.Time = time;
            set.Wizard = wizard;
            set.Send();
        }
    }

    public override void OnEvent(Event_CreatureSetAsControlled evnt)
    {
        if (evnt.FromSelf == false)
        {
            if (evnt.Controlled)
            {
                // The particles are created under this creature at its local origin, and the AI
                // controller receives them together with the duration and the wizard's transform.
                GameObject controlParticles = Instantiate(Resources.Load<GameObject>("controlPrtcls"), transform);
                controlParticles.transform.localPosition = Vector2.zero;

                GetComponent<AIController>().Control(controlParticles.transform, evnt.Time, evnt.Wizard.transform);
            }
            else
            {
                // Releasing control only needs the AI controller, and no particles are created.
                GetComponent<AIController>().ControllOff();
            }
        }
    }
}
