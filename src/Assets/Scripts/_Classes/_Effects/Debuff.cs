using UnityEngine;

/// <summary>
/// Debuff container
/// </summary>
[CreateAssetMenu(menuName = "Effects/Debuff")]
public class Debuff : ScriptableObject, IEffect
{
    /// <summary>
    /// Designer-made debuff asset. Icon, timing, value and spawn object are exposed through
    /// IEffect.
    /// </summary>
    public DebuffTypes debuffType;
    [SerializeField]
    private Sprite _icon;
    [SerializeField]
    private float _time;
    [SerializeField]
    private float _timeReal;
    [SerializeField]
    private float _value;
    [SerializeField]
    private GameObject _OnUseGo;
    public string Custom_TitleRU;
    public string Custom_TitleEN;
    [TextArea(2, 4)]
    public string Custom_DescrRU;
    [TextArea(2, 4)]
    public string Custom_DescrEN;

    #region /* EFFECT INTERFACE */
    /// <summary>
    /// Effect sprite
    /// </summary>
    public Sprite icon
    {
        get
        {
            return _icon;
        }
        set
        {
            _icon = value;
        }
    }
    /// <summary>
    /// Effect time in seconds
    /// </summary>
    public float time
    {
        get
        {
            return _time;
        }
        set
        {
            _time = value;
        }
    }
    /// <summary>
    /// Effect timing in seconds (in real time)
    /// </summary>
    public float timeReal
    {
        get
        {
            return _timeReal;
        }
        set
        {
            _timeReal = value;
        }
    }
    /// <summary>
    /// Effect value
    /// </summary>
    public float value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
        }
    }
    /// <summary>
    /// Effect GameObject
    /// </summary>
    public GameObject OnUseGo
    {
        get
        {
            return _OnUseGo;
        }
        set
        {
            _OnUseGo = value;
        }
    }
    #endregion
    /// <summary>
    /// The running timer starts at the full duration.
    /// </summary>
    public Debuff()
    {
        timeReal = time;
    }

    /// <summary>
    /// Copy the values of the debuff container into this debuff container.
    /// </summary>
    /// <param name="debuff"></param>
    public void CopyEffect(Debuff debuff)
    {
        // Overwrites this existing instance rather than creating a new one. Every IEffect field
        // and all localized texts are replaced.
        debuffType = debuff.debuffType;
        icon = debuff.icon;
        time = debuff.time;
        // The remaining time restarts from the copied duration rather than the source's timeReal.
        timeReal = time;
        value = debuff.value;
        OnUseGo = debuff.OnUseGo;
        Custom_TitleRU = debuff.Custom_TitleRU;
        Custom_TitleEN = debuff.Custom_TitleEN;
        Custom_DescrRU = debuff.Custom_DescrRU;
        Custom_DescrEN = debuff.Custom_DescrEN;
    }
}
