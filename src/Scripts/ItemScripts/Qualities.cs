// Item quality; COMMON1..SET6 index QualitiesColors (0-5) and the destroy-filter dropdown; RARE1 is the first (common) grade.
public enum Qualities
{
    COMMON1,
    UNCOMMON2,
    RARE3,
    EPIC4,
    LEGENDARY5,
    SET6,
    ARTIFACT,
    USABLE,
    PASSIVE,
    RARE1 = COMMON1,
}
