/*
 * After each local scene load while connected, creates a networked character at the first listed
 * player's position, moved by a random offset up to 0.3 units.
 */
using UnityEngine;
using Bolt;

[BoltGlobalBehaviour]
public class NetworkCallbacks : GlobalEventListener
{
    public override void SceneLoadLocalDone(string scene)
    {
        if (BoltNetwork.IsConnected)
        {
            if (GameManager.Instance && GameManager.Instance.playerList.Count > 0)
            {
                if (GenerationManager.Instance)
                {
                    if (GenerationManager.Instance.GEN)
                    {
                        if (GameManager.Instance.playerList.Count > 0)
                        {
                            GenerationManager.Instance.GEN.CreateCharacter((Vector2)GameManager.Instance.playerList[0].transform.position + Random.insideUnitCircle * 0.3f, true);
                        }
                    }
                }
            }
        }
    }
}
