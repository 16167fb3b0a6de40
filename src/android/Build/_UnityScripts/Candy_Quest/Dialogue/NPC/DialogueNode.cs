/*
 * Defines a dialogue step as a ScriptableObject that can also round-trip through XmlSerializer.
 * Load reads and deserializes an XML file from StreamingAssets/DialoguesData. Save writes a node
 * to a file under the project data path, named after its English text. Answers are serialized
 * inline as answerNode elements, and SerializedVarialbe pairs a prefs key with an int used both as
 * a condition and as an assigned value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

[CreateAssetMenu(menuName = "Quests/Dialogues/DialogNode")]
[XmlRoot("DialogueNode")]
[XmlInclude(typeof(DialogueAnswerNode))]
public class DialogueNode : ScriptableObject
{

    [TextArea(5, 12)]
    [XmlElement("RUS")]
    public string dialogueRU;
    [TextArea(5, 12)]
    [XmlElement("ENG")]
    public string dialogueEN;

    [XmlArray("answersList"), XmlArrayItem(typeof(DialogueAnswerNode), ElementName = "answerNode")]
    public List<DialogueAnswerNode> answersList;

    public SerializedVarialbe condition;

    const string fullPath = "/DialoguesData/_testDialog2.xml";

    public static DialogueNode Load(string path)
    {
        WWW streamReader = new WWW(Application.streamingAssetsPath + "/DialoguesData/" + path);
        // Spins until the request finishes so Load can return the parsed node synchronously.
        while (!streamReader.isDone)
        { }
        XmlSerializer serializer = new XmlSerializer(typeof(DialogueNode));
        MemoryStream stream = new MemoryStream(streamReader.bytes);
        var result = serializer.Deserialize(stream) as DialogueNode;
        stream.Close();
        return result;
    }

    public static void Save(DialogueNode node, string path = "/Resources/DialoguesData/")
    {
        var serializer = new XmlSerializer(typeof(DialogueNode));
        // The file name is the node's English dialogue text plus .xml; FileMode.Create overwrites
        // an existing file of that name.
        var stream = new FileStream(Application.dataPath + path + node.dialogueEN + ".xml", FileMode.Create);
        serializer.Serialize(stream, node);
        stream.Close();
        Debug.LogFormat("Saved Successfully ({0})", Application.dataPath + path + node.dialogueEN + ".xml");
    }
}

[System.Serializable]
[XmlType("SerializedVarialbe")]
public class SerializedVarialbe
{
    public int value;
    /// <summary>
    /// The dialogue code treats an empty name as "no condition" or "assign nothing".
    /// </summary>
    public string variable = "";
}
