/*
 * Sends Unity Analytics custom events and keeps counters in FileBasedPrefs. A timer sums frame
 * time from StartTimer until OnGameOver, which reports it with the run's results and adds it to a
 * lifetime total. SendOnApplicationQuit bumps a session counter and reports it. OnKillingMob keeps
 * bestiary counts per creature: kills, highest level killed and kills per upper variant.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour
{
    float timer;

    public void StartTimer()
    {
        // Update runs all the time, so the timer also counts before the first StartTimer.
        timer = 0;
    }

    void Update()
    {
        timer += Time.deltaTime;
    }

    public void SendOnApplicationQuit()
    {
        FileBasedPrefs.SetInt("SessionNumber", FileBasedPrefs.GetInt("SessionNumber", 0) + 1);
        // SessionTime is Time.time, seconds since the app started, not the run timer.
        Analytics.CustomEvent("OnApplicationQuit", new Dictionary<string, object>()
        {
            {"SessionTime", Time.time },
            {"SessionNumber", FileBasedPrefs.GetInt("SessionNumber", 0) }
        });
    }

    public void OnGameOver(string character, int floors, int clears, string locationName, int lvls, int gold, int gems)
    {
        Analytics.CustomEvent("gameOver", new Dictionary<string, object>()
        {
            {"charaterClass", character },
            {"floors", floors },
            {"time" , (int)timer },
            {"location" , locationName},
            {"lvls", lvls},
            {"gold", gold},
            {"gems", gems}
        });

        // Stores this run's whole seconds under the location name, replacing any earlier value.
        FileBasedPrefs.SetInt((locationName), (int)timer);
        FileBasedPrefs.SetInt("FullTimeInDungeon", FileBasedPrefs.GetInt("FullTimeInDungeon", 0) + (int)timer);
    }


    /// <summary>
    /// Only Mob instances whose faction is not Player are counted.
    /// </summary>
    public static void OnKillingMob(Creature creature)
    {
        if (creature is Mob && (creature as Mob).faction != c.Factions.Player)
        {
            int n = (FileBasedPrefs.GetInt("besty_count_" + creature.creatureID, 0) + 1);
            // A bestiary message appears on the 1st, 50th and 200th kill, only for mobs with
            // mobPriority below 3 that have at least one location.
            if ((int)(creature as Mob).mobPriority < 3 && (creature as Mob).locations.Count > 0 && (n == 1 || n == 50 || n == 200))
            {
                GameManager.Instance.ShowPenMessage(GameManager.PenMessages.bestiary, creature.creatureID);
            }
            FileBasedPrefs.SetInt("besty_count_" + creature.creatureID, n);
            // Keeps the highest level killed.
            if (creature.lvl > FileBasedPrefs.GetInt("besty_max_" + creature.creatureID, 0))
            {
                FileBasedPrefs.SetInt("besty_max_" + creature.creatureID, creature.lvl);
            }

            if ((creature as Mob).upper != Mob.MobUppers.normal)
            {
                FileBasedPrefs.SetInt("besty_upper_" + (creature as Mob).upper.ToString() + "_" + creature.creatureID, (FileBasedPrefs.GetInt("besty_upper_" + (creature as Mob).upper.ToString() + "_" + creature.creatureID, 0) + 1));
                Debug.Log("saving string : 'besty_upper_" + (creature as Mob).upper.ToString() + "_" + creature.creatureID + "'");
            }
            
        }
    }
}
