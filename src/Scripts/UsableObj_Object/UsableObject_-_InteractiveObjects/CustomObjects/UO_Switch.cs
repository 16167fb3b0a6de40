using UnityEngine;

/// <summary>
/// Переключатель состояния предметов.
/// </summary>
public class UO_Switch : IUO
{
    /// <summary>
    /// Начальная модель, "тумблер ВКЛ".
    /// </summary>
    public GameObject LeverAct;
    /// <summary>
    /// Начальная модель, "тумблер ВЫКЛ".
    /// </summary>
    public GameObject LeverDeact;
    /// <summary>
    /// Члены подконтроля.
    /// </summary>
    public GameObject[] objects;
    /// <summary>
    /// Стартовый рандомным образом создавать модель члена (любого члена) из "object".
    /// </summary>
    public bool RandomDefaultIndex = false;
    /// <summary>
    /// При каждом использовании создавать новое состояние только при условии, что число членов в "object" больше 1.
    /// </summary>
    public bool RandomNextIndex = false;
    /// <summary>
    /// Состояние члена.
    /// </summary>
    private int index;

    public override void Initialize()
    {
        base.Initialize();
        // A random start is picked only with more than one object; otherwise index starts at 0.
        if (RandomDefaultIndex && objects.Length > 1)
            index = Random.Range(0, objects.Length);

        for (int i = 0; i < objects.Length; i++)
            objects[i].SetActive(false);

        // The lever always starts in the Act pose, with every controlled object hidden.
        LeverAct.SetActive(true);
        LeverDeact.SetActive(false);
    }
    public override bool Condition(Creature t)
    {
        // Online, only the owner of the creature may flip the switch.
        if (BoltNetwork.IsConnected && !t.BoltEntityCreature.entity.IsOwner)
            return false;

        return t is Character;
    }
    public override void OnUse()
    {
        // Wraps a counter that ran past the end. An index of -1 is left alone and turns every
        // object off.
        if (index >= objects.Length)
            index = 0;
        for (int i = 0; i < objects.Length; i++)
            objects[i].SetActive(i == index);
        // With one object the index alternates between 0 and -1, so uses toggle it on and off.
        if (RandomNextIndex && objects.Length > 1)
            index = Random.Range(0, objects.Length);
        else if (objects.Length == 1)
            index = index == 0 ? -1 : 0;
        else
            index++;

        // The two lever models swap on every use.
        LeverAct.SetActive(!LeverAct.activeInHierarchy);
        LeverDeact.SetActive(!LeverDeact.activeInHierarchy);
    }
}
