using UnityEngine;

// The persistent network control object of the lobby; the connection manager removes it when it resets the network.
public class ControlBehaviour : MonoBehaviour
{
    void Awake()
    {
        if (FindObjectsOfType<ControlBehaviour>().Length > 1)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }
}
