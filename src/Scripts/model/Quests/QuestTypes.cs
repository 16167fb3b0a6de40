// Kinds of quest, in the order of the quest icons (QuestButton's tooltip); saved as int in the quest id, index of the quest icons; names are localization keys.
public enum QuestTypes
{
    /// <summary>
    /// Values are saved in quest ids, so reordering them changes saved quests.
    /// </summary>
    KILLING_MONSTERS,
    KILLING_MONSTERS_CLASS,
    FIND_ITEM,
    MOVE_TO_FLOOR,
    TELL_WITH_NPC,
}
