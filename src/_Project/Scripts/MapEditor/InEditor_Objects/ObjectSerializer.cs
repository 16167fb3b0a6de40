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

        return Encoding.UTF8.GetBytes(obj as string ?? JsonUtility.ToJson(obj));
    }

    /// <summary>  
    /// To Covert Byte Array to Object  
    /// </summary>  
    public static T Deserialize<T>(this byte[] byteArray) where T : class
    {
        if (byteArray == null)
        {
            return default(T);
        }

        var obj = typeof(T) == typeof(string) ? Encoding.UTF8.GetString(byteArray) as T : JsonUtility.FromJson<T>(Encoding.UTF8.GetString(byteArray));
        return obj;
    }
}
