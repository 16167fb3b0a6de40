/*
 * Keeps one UI row per companion creature under container. AddCompanion adds rows, and OnDie and
 * CheckComp remove them when a creature dies or is destroyed. pets holds the rows, and pets_go
 * holds the creatures' objects used to reject duplicates. Init creates both lists lazily and
 * destroys any existing children of container.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PetUI_container : MonoBehaviour
{
    public GameObject PetUI_prefab;
    public Transform container;

    List<PetUI_stats> pets;
    List<GameObject> pets_go;

    void Awake()
    {
        // AddCompanion also calls Init if it runs before Awake, so rows are not added to null
        // lists.
        if(pets == null)
            Init();
    }

    void Init()
    {
        ClearChilds();

        pets = new List<PetUI_stats>();
        pets_go = new List<GameObject>();
    }

    void ClearChilds()
    {
        if (container.childCount > 0)
        {
            for (int i = container.childCount - 1; i >= 0; i--)
            {
                Destroy(container.GetChild(i).gameObject);
            }
        }
    }

    public void OnDie(Creature c)
    {
        if(pets != null && pets.Count > 0)
        {
            // Walks backwards so that RemoveAt does not shift entries still to be checked; every
            // row for the creature is removed.
            for (int i = pets.Count -1; i >= 0; i--)
            {
                if (pets[i].creature == c)
                {
                    if(pets[i] != null && pets[i].gameObject)
                        Destroy(pets[i].gameObject);
                    pets.RemoveAt(i);
                }
            }
        }
    }

    public void CheckComp()
    {
        if (pets != null && pets.Count > 0)
        {
            for (int i = pets.Count - 1; i >= 0; i--)
            {
                // Catches rows or creatures already destroyed, which Unity's equality reports as
                // null.
                if (pets[i] == null || pets[i].creature == null)
                {
                    if (pets[i] != null && pets[i].gameObject)
                        Destroy(pets[i].gameObject);
                    pets.RemoveAt(i);
                }
            }
        }
    }

    public void UpdateCreatureColor(Creature creature, Color c)
    {
        foreach (PetUI_stats pet in pets)
        {
            if(pet.creature == creature)
            {
                pet.SetBackgroundColor(c);
            }
        }
    }

    public void UpdateCreatureLvl(Creature creature)
    {
        if (pets != null)
        {
            foreach (PetUI_stats pet in pets)
            {
                if (pet.creature == creature)
                {
                    pet.UpdateLvl();
                }
            }
        }
    }

    public void AddCompanion(Creature c, Sprite icon)
    {
        if(pets == null)
        {
            Init();
        }

        if (c != null)
        {
            // A creature whose object is already listed gets no second row.
            if (pets_go.Contains(c.gameObject))
                return;

            pets.Add(Instantiate(PetUI_prefab, container).GetComponent<PetUI_stats>());

            // In a connected Bolt session, a Character with a Bolt entity and PlayerInfo recolours
            // its existing rows with the player's dark network colour.
            if (BoltNetwork.IsConnected && c is Character && ((Character)c).BoltEntityCharacter && ((Character)c).BoltEntityCharacter.PlayerInfo)
            {
                UpdateCreatureColor(c, ((Character)c).BoltEntityCharacter.networkPlayerColorDark);
            }

            // The new row is the last in pets, so it is bound to the creature here.
            pets[pets.Count-1].SetCreature(c, icon);
            pets_go.Add(c.gameObject);
        }
        
    }
}
