/*
 * Moves each player passed to OnPlayerInstanced onto one of the default positions. The index is
 * drawn randomly on the first call and reused for every later player.
 */
using UnityEngine;

public class LocationManager_ArenaTestinghall : LocationManager
{
    public Vector2[] defaultPositions = new Vector2[4];

    /// <summary>
    /// A value of -1 means no index has been drawn yet.
    /// </summary>
    int playerIndex = -1;

    void InitialitePlayerIndex()
    {
        // The integer Random.Range excludes its upper bound, so the index is 0 to 3.
        playerIndex = Random.Range(0, 4);
    }

    public override void OnPlayerInstanced(GameObject Player)
    {
        if (playerIndex == -1)
        {
            InitialitePlayerIndex();
        }
        Player.transform.position = defaultPositions[playerIndex];
        Debug.Log("Player " + Player.name + " added!");
    }

    public void OnTriggerEvent_ChangePlayerToAngry(GameObject player)
    {
    }
    public void OnTriggerEvent_ChangePlayerToFriendly(GameObject player)
    {

    }
}
