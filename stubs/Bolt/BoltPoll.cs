// Stand-in for Bolt's BoltPoll (Photon Bolt): the object Bolt makes when it starts; it drives Bolt each frame, and destroying it stops Bolt.
using UnityEngine;

namespace Bolt
{
    /// <summary>Runs Bolt's queued steps and events each frame and simulates the attached entities each fixed step.</summary>
    public class BoltPoll : MonoBehaviour
    {
        void FixedUpdate()
        {
            BoltNetwork.SimulateEntities(this);
        }

        void Update()
        {
            BoltNetwork.Poll(this);
        }
    }
}
