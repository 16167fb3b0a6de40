// The scene builders of the start, one for each scene name the scripts load, registered with the SceneManager stand-in.
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    public static void Register()
    {
    }
}
