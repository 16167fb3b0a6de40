// Kinds of quest, in the order QuestManager rolls them; saved as int in the quest id, index of the quest icons; names are localization keys.
public enum QuestTypes
{
    KILLING_MONSTERS,
    KILLING_MONSTERS_CLASS,
    MOVE_TO_FLOOR,
    FIND_ITEM,
    TELL_WITH_NPC,
}
