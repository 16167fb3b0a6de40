/*
 * Scene singleton: Awake stores this component in Instance, giving global access to
 * upgradesDictionary.
 */
using UnityEngine;

public class MobUpgradesData : MonoBehaviour{
    public static MobUpgradesData Instance;

    public UpgradeDictionary upgradesDictionary;

    void Awake(){
        Instance = this;
    }
}
