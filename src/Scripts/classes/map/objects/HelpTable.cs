/*
 * Holds a tutorial identifier and alternative tutorial identifiers, with no behaviour of its own.
 */
using UnityEngine;

public class HelpTable : MonoBehaviour
{
    public string tutorialID;
    public string[] randomTutorials;
}
