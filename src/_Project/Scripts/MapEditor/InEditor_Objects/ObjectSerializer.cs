using System;
using System.Text;
using UnityEngine;

public static class ObjectSerializationExtension
{
    public static byte[] SerializeToByteArray(this object obj)
    {
        if (obj == null)
        {
            return null;
        }

        // JsonUtility writes a 2D array as "{}": the floor's map goes as its width, its height and a byte a cell
        bool[,] map = obj as bool[,];
        if (map != null)
        {
            byte[] bytes = new byte[8 + map.Length];
            BitConverter.GetBytes(map.GetLength(0)).CopyTo(bytes, 0);
            BitConverter.GetBytes(map.GetLength(1)).CopyTo(bytes, 4);
            Buffer.BlockCopy(map, 0, bytes, 8, map.Length);
            return bytes;
        }

        // Strings go as UTF-8 directly; anything else goes as JsonUtility JSON.
        return Encoding.UTF8.GetBytes(obj as string ?? JsonUtility.ToJson(obj));
    }

    /// <summary>  
    /// To Covert Byte Array to Object  
    /// </summary>  
    public static T Deserialize<T>(this byte[] byteArray) where T : class
    {
        // A null array gives null, since T is a class.
        if (byteArray == null)
        {
            return default(T);
        }

        if (typeof(T) == typeof(bool[,]))
        {
            // Width and height come back from the 8-byte header, and the cell bytes follow in the
            // same order as written.
            bool[,] map = new bool[BitConverter.ToInt32(byteArray, 0), BitConverter.ToInt32(byteArray, 4)];
            Buffer.BlockCopy(byteArray, 8, map, 0, map.Length);
            return map as T;
        }

        var obj = typeof(T) == typeof(string) ? Encoding.UTF8.GetString(byteArray) as T : JsonUtility.FromJson<T>(Encoding.UTF8.GetString(byteArray));
        return obj;
    }
}
