/*
 * Keeps one or more Container components in step with a Bolt network entity, so that hit points
 * and damage match on every peer. On Start, the server either attaches the object as it is, or,
 * with instantiateOnAwake and a SavingObject, spawns a networked copy, copies the container values
 * onto it and destroys itself. A connected client destroys any copy that is not attached. Attached
 * lets the owner publish HP into state, while other peers wait for it in WaitStateUpdate. Damage
 * goes out through SendEvent_Attack and is applied in OnEvent, and UpdateStateHP pushes or pulls
 * HP depending on ownership.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bolt;
using UnityEngine;

public class ContainerNetworkController : EntityEventListener<IContainerState>
{
    /// <summary>
    /// Filled only when getContsFromChild is false. Start also uses it as its "already ran" marker,
    /// so in this mode a second call from Attached returns at once.
    /// </summary>
    Container container = null;

    /// <summary>
    /// Filled only when getContsFromChild is true. Each entry's position becomes its childIndex,
    /// which is the index that damage events use to pick a child.
    /// </summary>
    Container[] conts = null;
    /// <summary>
    /// Нужно включить, если используется ТОЛЬКО в дочерних (список conts) скриптах, а на ассете базового скрипта "Container" нет и не должно быть
    /// </summary>
    public bool getContsFromChild = false;
    /// <summary>
    /// When set, the server replaces this scene object with a freshly network-instantiated copy
    /// instead of attaching it.
    /// </summary>
    public bool instantiateOnAwake = false;

    /// <summary>
    /// Нужно выключать, если ДеАттачится от родителя, а не от ребенка конейнера
    /// </summary>
    [Tooltip("Горские колоды и другие родительские в группе со сломанными колодами")] public bool disableAnimations = false;

    /// <summary>
    /// Can run twice, once from Unity and once from Attached. In child mode there is no early
    /// return, so conts is read again and the indices are reassigned.
    /// </summary>
    private void Start()
    {
        if (container != null)
            return;

        // Offline, container and conts stay null and nothing is networked.
        if (!BoltNetwork.IsConnected)
        {
            return;
        }

        if (getContsFromChild)
        {
            // Passing false skips inactive children. For example, three active children get
            // indices 0, 1 and 2 in hierarchy order.
            conts = GetComponentsInChildren<Container>(false);
            for (int i = 0; i < conts.Length; i++)
            {
                conts[i].childIndex = i;
            }
        }
        else
        {
            container = GetComponent<Container>();
        }


        if (BoltNetwork.IsConnected && BoltNetwork.IsServer)
        {
            if (entity == null || !entity.IsAttached)
            {
                // The search includes this object's own BoltEntity, if it has one. Moving every
                // match to the scene root keeps them alive when this object is destroyed further
                // down.
                BoltEntity[] boltEntities = GetComponentsInChildren<BoltEntity>();

                if (boltEntities.Length > 0)
                {
                    foreach (var child in boltEntities)
                    {
                        child.transform.SetParent(null);

                    }
                }
                if (instantiateOnAwake)
                {


                    if (GetComponent<SavingObject>())
                    {
                        if (BoltNetwork.IsServer)
                        {
                            // Only the last path segment names the Resources prefab. For example,
                            // "Props/Boxes/Crate" loads "Crate".
                            string[] pat = GetComponent<SavingObject>().path.Split('/');

                            // For the rest of this frame, until the Destroy below takes effect,
                            // the old object stops simulating physics and colliding where the copy
                            // appears.
                            if (GetComponent<Rigidbody2D>())
                            {
                                GetComponent<Rigidbody2D>().isKinematic = true;
                            }

                            if (GetComponent<Collider2D>())
                            {
                                GetComponent<Collider2D>().enabled = false;

                            }


                            GameObject box = BoltNetwork.Instantiate(Resources.Load<GameObject>(pat[pat.Length - 1]), transform.position, transform.rotation) as GameObject;
                            // The lists are appended with AddRange, so any entries already on the
                            // prefab are kept and these follow them.
                            if (container)
                            {
                                box.GetComponent<Container>().hp = container.hp;
                                box.GetComponent<Container>().price = container.price;

                                box.GetComponent<Container>().itemsList.AddRange(container.itemsList);
                                box.GetComponent<Container>().coinsDrop.AddRange(container.coinsDrop);
                                box.GetComponent<Container>().maxCoins = container.maxCoins;
                                box.GetComponent<Container>().maxOtherDrop = container.maxOtherDrop;
                                box.GetComponent<Container>().maxTrashDrop = container.maxTrashDrop;
                                box.GetComponent<Container>().Master = container.Master;

                                box.GetComponentInChildren<SpriteRenderer>().sprite = container.GetComponentInChildren<SpriteRenderer>().sprite;
                                box.GetComponentInChildren<SpriteRenderer>().color = container.GetComponentInChildren<SpriteRenderer>().color;
                            }
                            else if (conts != null && conts.Length > 0)
                            {
                                // In child mode, only the first child's values are copied, and
                                // only onto the first Container found in the copy's hierarchy.
                                box.GetComponentInChildren<Container>().hp = conts[0].hp;
                                box.GetComponentInChildren<Container>().price = conts[0].price;

                                box.GetComponentInChildren<Container>().itemsList.AddRange(conts[0].itemsList);
                                box.GetComponentInChildren<Container>().coinsDrop.AddRange(conts[0].coinsDrop);
                                box.GetComponentInChildren<Container>().maxCoins = conts[0].maxCoins;
                                box.GetComponentInChildren<Container>().maxOtherDrop = conts[0].maxOtherDrop;
                                box.GetComponentInChildren<Container>().maxTrashDrop = conts[0].maxTrashDrop;
                                box.GetComponentInChildren<Container>().Master = conts[0].Master;

                                box.GetComponentInChildren<SpriteRenderer>().sprite = conts[0].GetComponentInChildren<SpriteRenderer>().sprite;
                                box.GetComponentInChildren<SpriteRenderer>().color = conts[0].GetComponentInChildren<SpriteRenderer>().color;
                            }
                        }

                        // If instantiateOnAwake is set but there is no SavingObject, this branch
                        // is skipped and the object is neither replaced nor attached.
                        Destroy(gameObject);
                        return;
                    }
                }
                else
                {
                    BoltNetwork.Attach(gameObject);
                }
            }
        }
        else
        if (BoltNetwork.IsConnected)
        {
            if (entity == null || !entity.IsAttached)
            {
                // не деактивировать, потому что колода может не даваться в руки другого игрока
                Destroy(gameObject);
            }
        }
    }

    public override void Attached()
    {
        // && binds tighter than ||. Start is rerun when single mode has no container yet, or child
        // mode has no children yet, for example when Attached fires before Unity's Start.
        if (!getContsFromChild && container == null || getContsFromChild && (conts == null || conts.Length == 0))
        {
            Start();
        }

        // Only non-owner copies lose their Animation when disableAnimations is set.
        if (!entity.IsOwner && disableAnimations)
            if (GetComponent<Animation>())
                GetComponent<Animation>().enabled = false;

        // Links this transform to the replicated ContainerTransform property.
        state.SetTransforms(state.ContainerTransform, transform);

        if (entity.IsOwner)
        {
            // The float HP is truncated to an int, so 37.8 becomes 37. In child mode, the first
            // child stands for the whole group.
            state.HP = (int)(getContsFromChild ? conts[0].hp : container.hp);
        }
        else
        {
            // Proxies cannot trust their local HP until the owner's value arrives.
            StartCoroutine(WaitStateUpdate());
        }
    }

    public override void Detached()
    {
        // если контейнер еще в игре, но дочернего предмета почему - то нет - убери его. Это косяк создания аутентика об избу
        if (BoltNetwork.IsConnected && transform.GetComponentsInChildren<BoltEntity>().Length > 1)
        {
            BoltEntity[] boltEntities = transform.GetComponentsInChildren<BoltEntity>();

            for (int i = boltEntities.Length - 1; i >= 0; i--)
            {
                if (boltEntities[i] != entity)
                {
                    if (boltEntities[i].IsAttached)
                    {
                        boltEntities[i].transform.SetParent(null);

                        if (boltEntities[i].IsOwner)
                        {
                            BoltNetwork.Destroy(boltEntities[i].gameObject);
                        }
                    }
                }
            }
        }
    }

    IEnumerator WaitStateUpdate()
    {
        // A state HP of 0 is read as "not received yet". The loop ends only once a non-zero value
        // arrives, and it checks once per frame.
        while (state.HP == 0)
        {
            yield return null;
        }

        if (!getContsFromChild)
        {
            container.hp = state.HP;
        }
        else
        {
            // Every child gets the same replicated value.
            foreach (var cont in conts)
            {
                cont.hp = state.HP;
            }
        }
    }

    /// <summary>
    /// Returns without sending when the entity is not attached. The default index of -1 selects no
    /// child, so in child mode OnEvent ignores it.
    /// </summary>
    public void SendEvent_Attack(float damage, BoltEntity arrowSource = null, int index = -1)
    {
        if (entity.IsAttached == false)
        {
            return;
        }
        Event_ContainerDamage containerDamageUsed = Event_ContainerDamage.Create(this.entity, EntityTargets.Everyone);

        containerDamageUsed.index = index;
        containerDamageUsed.Damage = damage;
        // The arrow is attached to the event only if its entity is attached.
        if (arrowSource != null && arrowSource.GetComponent<BoltEntity>().IsAttached)
        {
            containerDamageUsed.ArrowSource = arrowSource;
        }
        containerDamageUsed.Send();
    }

    public override void OnEvent(Event_ContainerDamage evnt)
    {
        if (gameObject)
        {
            // The peer that raised the event skips it here.
            if (evnt.FromSelf == false && entity.IsAttached)
            {
                if (evnt.ArrowSource && evnt.ArrowSource.GetComponent<ArrowPhotonController>() && evnt.ArrowSource.GetComponent<ArrowPhotonController>().entity.IsAttached)
                {
                    // The arrow sticks to the container only if the hit does not use up the
                    // replicated HP. With HP 50, a hit of 20 parents it, and a hit of 60 does not.
                    if (evnt.Damage < state.HP)
                    {
                        evnt.ArrowSource.transform.SetParent(transform);
                    }
                }

                // Single-container mode takes priority. In child mode the index must be in range,
                // so with three children index 3 is dropped.
                if (container != null)
                {
                    container.SetDamagePrivat(evnt.Damage, true);
                }
                else if (conts != null && evnt.index >= 0 && conts.Length > evnt.index)
                {
                    conts[evnt.index].SetDamagePrivat(evnt.Damage, true);
                }
            }
        }
    }

    public void UpdateStateHP()
    {
        if (gameObject != null && entity.IsAttached)
        {
            if (container != null)
            {
                if (entity.IsOwner)
                {
                    state.HP = (int)container.hp;
                }
                else
                {
                    container.hp = state.HP;
                }
            }
            // The owner publishes the first child's HP, and proxies copy the state value into
            // every child.
            if (conts != null && conts.Length > 0)
            {
                if (entity.IsOwner)
                {
                    state.HP = (int)conts[0].hp;
                }
                else
                {
                    foreach (var cont in conts)
                    {
                        cont.hp = state.HP;
                    }
                }
            }
        }
    }
}
