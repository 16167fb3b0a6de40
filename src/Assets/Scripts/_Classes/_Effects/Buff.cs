/*
 * Holds a buff's tunable data as an asset: icon, duration, a separately tracked running time, a
 * value, a use object, localized titles and descriptions, a target stat and a debuff for later.
 * The IEffect properties expose the private serialized fields directly. The copy constructor
 * builds a new instance from another buff with its running time reset to the full duration.
 */
using UnityEngine;
/// <summary>
/// Buff container
/// </summary>
[CreateAssetMenu(menuName = "Effects/Buff")]
public class Buff : ScriptableObject, IEffect
{
    public BuffTypes buffType;
    [SerializeField]
    private Sprite _icon;
    [SerializeField]
    private float _time;
    /// <summary>
    /// EffectIcon displays this value each FixedUpdate as the countdown, while _time keeps the
    /// configured length.
    /// </summary>
    [SerializeField]
    private float _timeReal;
    [SerializeField]
    private float _value;
    [SerializeField]
    private GameObject _OnUseGo;
    public bool Passive;
    public Debuff _debuffEffect;    // Debuff to apply after buff ends
    public string Custom_TitleRU;
    public string Custom_TitleEN;
    [TextArea(2, 4)]
    public string Custom_DescrRU;
    [TextArea(2, 4)]
    public string Custom_DescrEN;

    public CharacterStats targetStat;

    public ScriptableObject _customSO;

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

    public Buff()
    {
        // Starts the running time at the configured duration.
        timeReal = time;
    }

    public Buff(Buff buff)
    {
        // Reference fields such as icon, OnUseGo and _debuffEffect are shared with the source
        // buff, not duplicated.
        buffType = buff.buffType;
        icon = buff.icon;
        time = buff.time;
        // The running time comes from time, not buff.timeReal, so a copy starts fresh. For
        // example, time 10 with timeReal 3 copies as 10 and 10.
        timeReal = time;
        value = buff.value;
        OnUseGo = buff.OnUseGo;
        _debuffEffect = buff._debuffEffect;
        Passive = buff.Passive;

        Custom_TitleRU = buff.Custom_TitleRU;
        Custom_TitleEN = buff.Custom_TitleEN;
        Custom_DescrRU = buff.Custom_DescrRU;
        Custom_DescrEN = buff.Custom_DescrEN;
        targetStat = buff.targetStat;
    }
}
