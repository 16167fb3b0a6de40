/*
 * Combines four arrow flags, set by Enter and Exit (0 up, 1 right, 2 down, 3 left), into a
 * normalized movement vector; right overrides left and up overrides down.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;
using InControl;

public class MovementArrows : MonoBehaviour
{
    bool[] enters = new bool[4];
    Vector2 direction = Vector2.zero;

    public Vector2 Direction()
    {
        direction.x = enters[1] ? 1 : enters[3] ? -1 : 0;
        direction.y = enters[0] ? 1 : enters[2] ? -1 : 0;
        return direction.normalized;
    }

    public void Enter(int index)
    {
        enters[index] = true;
    }

    public void Exit(int index)
    {
        enters[index] = false;
    }
}
