// Stand-in for ConsoleProDebug (Editor Console Pro package): watched values forwarded to Debug.Log.
using UnityEngine;

public static class ConsoleProDebug
{
    public static void Watch(string name, string value)
    {
        // Each call adds a new log line, whereas Console Pro updates one watched entry in place.
        Debug.Log(name + ": " + value);
    }
}
