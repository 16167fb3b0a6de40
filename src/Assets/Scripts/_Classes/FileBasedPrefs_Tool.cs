/*
 * Keeps its GameObject active only while a stored integer preference reaches the threshold.
 */
using UnityEngine;

public class FileBasedPrefs_Tool : MonoBehaviour
{
    public string IntPrefs;
    public int IntValue;
    public void OnEnable()
    {
        gameObject.SetActive(FileBasedPrefs.GetInt(IntPrefs, 0) >= IntValue);
    }
}
