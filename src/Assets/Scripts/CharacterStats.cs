// A hero attribute a buff, artifact or custom skill scales with; _null for none; the rest in the save order (END, STR, AGL, INT).
public enum CharacterStats
{
    _null,
    END,
    STR,
    AGL,
    INT,
}
