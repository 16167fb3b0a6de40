/*
 * Artifact effect asset with an effect kind, a value defaulting to 1, an optional object and a
 * target stat. New instances get default artifact titles.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Artifact Effect - ", menuName = "Effects/Artifact Effect", order = 4)]
public class ItemEffectArtifact : ItemEffect
{
    [Space]
    [Header("Artifact")]
    public ArtifactEffects effect;
    public GameObject valueGO;
    public int value = 1;
    public CharacterStats targetStat;

    public ItemEffectArtifact()
    {
        Title_RU = "Артефакт";
        Title_EN = "Artifact";
    }
}
