/*
 * Holds one answer choice of a dialogue node: Russian and English text, the node that follows, an
 * optional scene object to message by name, and a condition and a variable assignment that the
 * dialogue code checks and writes through FileBasedPrefs.
 */
using UnityEngine;
using System.Xml.Serialization;

[CreateAssetMenu(menuName = "Quests/Dialogues/AnswerNode")]
[XmlType("DialogueAnswerNode")]
public class DialogueAnswerNode : ScriptableObject
{
    [TextArea]
    public string answerRU;
    [TextArea]
    public string answerEN;
    [Space]
    public DialogueNode nextNode;
    public string targetObjectName;
    public string targetObjectEvent;
    [XmlElement("ConditionVariable")]
    public SerializedVarialbe condition;
    [XmlElement("SetVariable")]
    public SerializedVarialbe value;

    [HideInInspector]
    public MonoBehaviour targetObject
    {
        get
        {
            // Searches the scene by name on every read and returns the first MonoBehaviour on the
            // object found.
            return GameObject.Find(targetObjectName).GetComponent<MonoBehaviour>();
        }
    }
}
