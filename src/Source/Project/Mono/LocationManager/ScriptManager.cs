/*
 * Base class with an empty virtual EndOfTutorial hook for subclasses to override.
 */
using UnityEngine;

public class ScriptManager : MonoBehaviour
{
    public virtual void EndOfTutorial()
    {
    }
}
