// Stand-in for UltimateJoystick (Ultimate Joystick package): an on-screen stick, headless, whose axes come from UnityEngine.Input.
using UnityEngine;

public class UltimateJoystick : MonoBehaviour
{
    public string joystickName = "Movement";
    public bool dynamicPositioning;
    public float radiusModifier = 4.5f;
    public bool stickRun;
    public bool run;

    public static UltimateJoystick GetUltimateJoystick(string name)
    {
        foreach (UltimateJoystick joystick in FindObjectsOfType<UltimateJoystick>())
        {
            if (joystick.joystickName == name)
            {
                return joystick;
            }
        }
        return null;
    }

    public float GetHorizontalAxis()
    {
        return Input.GetAxis("Horizontal");
    }

    public float GetVerticalAxis()
    {
        return Input.GetAxis("Vertical");
    }

    /// <summary>
    /// This is empty here, while the package recalculates the joystick's size and placement.
    /// </summary>
    public void UpdatePositioning()
    {
    }
}
