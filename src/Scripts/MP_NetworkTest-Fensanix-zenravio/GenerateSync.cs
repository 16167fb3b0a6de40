/*
 * Serializes a boolean floor grid into text and logs it: each cell becomes "1," or "0," and each
 * row ends with ":", so a 2×2 grid of true,false / false,true gives "1,0,:0,1,:".
 */
using System.Text;
using UnityEngine;

public class GenerateSync : MonoBehaviour
{
    public static int playersCount;     

    public void SendFloor(bool[,] floor)
    {
        Debug.Log("SendFloor!");

        Debug.Log("floor x: " + floor.GetLength(0));
        Debug.Log("floor y: " + floor.GetLength(1));
        StringBuilder floorMap = new StringBuilder();
        for (int i = 0; i < floor.GetLength(0); i++)
        {
            for (int j = 0; j < floor.GetLength(1); j++)
            {
                floorMap.Append((floor[i, j] == true ? "1" : "0") + ",");
            }
            floorMap.Append(":");
        }
        Debug.Log("Floor: " + floorMap.ToString());

        ConsoleProDebug.Watch("Raise Event Send", "Floor: " + floorMap);

        Debug.Log("Floor sended!");
    }

    
   

}
