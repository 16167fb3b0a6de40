// A player's network game state; 0 (Play) is the normal state that ItemDrop checks for.
public enum GameState
{
    Play,
    Sleeping,
}
