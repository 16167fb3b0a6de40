// What an ItemEffectArtifact does.
public enum ArtifactEffects
{
    /// <summary>
    /// The members take the values 0 to 15 in order, from AddHP at 0 to _ViewRange at 15.
    /// </summary>
    AddHP,
    AddMP,
    AddDamage,
    AddArmor,
    AddSpeed_move,
    AddDropChance,
    AddStat,
    AddSpherePower,
    AddPetsEffect,
    RareAdd_HpReg,
    RareAdd_MpReg,
    ReduceViewRange,
    _IgnoreArmorSpeed,
    _DamageMirror,
    _Minimap,
    _ViewRange,
}
