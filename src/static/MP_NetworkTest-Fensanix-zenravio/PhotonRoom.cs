/*
 * Holds a static Instance slot, private room settings typed as object, and lobby UI references
 * assigned in the inspector.
 */
using UnityEngine;

public class PhotonRoom :  MonoBehaviour
{
    public static PhotonRoom Instance;

    private object currentLocation;
    private object password;
    private object hostGuildLvl;
    private object hostCharLvl;
    private object hostClass;
    /// <summary>
    /// Starts as a boxed int 1; the other settings start as null.
    /// </summary>
    private object currentDeep = 1;
    private object minJoinLvl;
    public PlayerContainer[] _PlayerContainers;
    public Sprite[] classIcons;
    public UnityEngine.UI.Button[] deepButtons;
    public UnityEngine.UI.Button StartGameButton;
    public UnityEngine.UI.Image ButtonLock_Color;
}
