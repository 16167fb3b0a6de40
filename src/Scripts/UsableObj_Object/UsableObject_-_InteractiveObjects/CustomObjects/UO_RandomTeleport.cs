using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BRAROTIA.CR.Helpers;

/// <summary>
/// Телепорт
/// </summary>
public class UO_RandomTeleport : IUO
{
    /// <summary>
    /// Индексы, взаимодействующие друг с другом.
    /// </summary>
    public enum portalIndexes { Misc, Tube, TeleportRune, Portal_Blue, Portal_Red, Portal_Green }
    /// <summary>
    /// Используемый индекс телепорта.
    /// </summary>
    public portalIndexes portalIndex = portalIndexes.Misc;
    /// <summary>
    /// Эффект частиц при телепортации.
    /// </summary>
    public GameObject particles;
    /// <summary>
    /// Смещение по отношению к направлению, в котором направлен спавн телепорта.
    /// </summary>
    public float forwardOffset;
    /// <summary>
    /// Допустимые телепорты.
    /// </summary>
    private List<UO_RandomTeleport> teleports;
    /// <summary>
    /// Использовать преобразование в альфа-канал при неактивном состоянии.
    /// </summary>
    [SerializeField] private bool useAlpha = false;
    /// <summary>
    /// Спрайт.
    /// </summary>
    private SpriteRenderer SR;
    /// <summary>
    /// Возможно ли использовать телепорт.
    /// </summary>
    private bool canUse;
    /// <summary>
    /// Уничтожить объект, если рядом нет других телепортов.
    /// </summary>
    public bool DestroyIfAlone = true;
    /// <summary>
    /// Телепортировать ли стрелы, влетевшие в портал.
    /// </summary>
    public bool teleportArrows = false;
    
    public override void Initialize()
    {
        SR = GetComponentInChildren<SpriteRenderer>();
        canUse = true;
        teleports = new List<UO_RandomTeleport>();
        // Gathers every object tagged Portals, including this one. The loop below keeps only other
        // portals with the same portalIndex.
        List<GameObject> teleportsGO = new List<GameObject>(GameObject.FindGameObjectsWithTag("Portals"));
        //Если телепортов больше одного
        if (teleportsGO.Count > 1)
        {
            //Отсекаем все неподходящие телепорты
            for (int i = teleportsGO.Count - 1; i >= 0; i--)
            {
                // Walking from the end lets RemoveAt drop entries without skipping the next one.
                UO_RandomTeleport script = teleportsGO[i].GetComponent<UO_RandomTeleport>();
                // Links are made both ways. A partner that already initialized gets this portal
                // added if it is missing. A partner with a null list has not initialized yet and
                // will add this portal itself.
                if (teleportsGO[i] == gameObject || script == null || script.portalIndex != portalIndex)
                    teleportsGO.RemoveAt(i);
                else
                {
                    //Добавляем данный телепорт в выбранный
                    if (script.teleports != null && !script.teleports.Contains(this))
                        script.teleports.Add(this);
                    //Добавляем выбранный телепорт в список доступных для перемещения
                    teleports.Add(script);
                }
            }
        }

        // With useAlpha, a portal with no partner starts dimmed (grey, alpha 0.2).
        if (useAlpha)
            SR.color = Condition(null) ? Color.white : new Color(0.5f, 0.5f, 0.5f, 0.2f);

        // The list is never null here, so an empty one means no partner was found.
        if (teleports.Count == 0 && DestroyIfAlone)
            Destroy(gameObject);
    }
    /// <summary>
    /// The creature argument is ignored. Use needs the cooldown to be over and at least one
    /// partner.
    /// </summary>
    public override bool Condition(Creature t)
    {
        return canUse && teleports != null && teleports.Count > 0;
    }
    /// <summary>
    /// Сбросить состояние перемещения.
    /// </summary>
    public void ResetTeleport()
    {
        // Stopping first keeps two Activation coroutines from racing over canUse and the colour.
        StopAllCoroutines();
        StartCoroutine(Activation());
    }
    /// <summary>
    /// Действие перемещения.
    /// </summary>
    public override void OnUse()
    {
        // The int overload of Random.Range excludes its upper bound, so the index stays in [0,
        // Count).
        int index = teleports.Count == 1 ? 0 : Random.Range(0, teleports.Count);
        // The target lands at the partner's position, shifted along its right axis. For example,
        // forwardOffset 1.5 puts it 1.5 units in front.
        target.transform.position = teleports[index].transform.position + teleports[index].transform.right * forwardOffset;
        // Both ends go into cooldown, so the target is not sent straight back on arrival.
        teleports[index].ResetTeleport();
        if (particles)
            Destroy(Instantiate(particles, target.transform.position, Quaternion.identity), 3f);
        ResetTeleport();
    }
    /// <summary>
    /// Корутина активации перемещения.
    /// </summary>
    /// <returns></returns>
    IEnumerator Activation()
    {
        // Without useAlpha nothing yields, so canUse returns to true within the same call.
        canUse = false;
        if (useAlpha)
        {
            SR.color = new Color(0.5f, 0.5f, 0.5f, 0.2f);
            while (SR.color.a < 0.7f)
            {
                // The fade is per frame and does not depend on time. From alpha 0.2, reaching 0.7
                // takes about 650 frames, roughly 11 s at 60 fps.
                SR.color = Color.Lerp(SR.color, Color.white, 0.0015f);
                yield return null;
            }
        }
        canUse = true;
    }
    /// <summary>
    /// Попадание в зону телепортов.
    /// </summary>
    /// <param name="obj"></param>
    public override void OnEnter(GameObject obj)
    {
        // Only arrows that are still moving are redirected.
        if (teleportArrows && teleports.Count > 0 && obj.GetComponent<ArrowController>() && obj.GetComponent<Rigidbody2D>() && obj.GetComponent<Rigidbody2D>().velocity != Vector2.zero)
        {
            float angle = Vector2.Angle(obj.transform.right, transform.right);
            Debug.Log("ANGLE: " + angle);
            //Если объект влетел в портал на отрицательной стороне
            if (angle > 140f)
            {
                int index = teleports.Count == 1 ? 0 : Random.Range(0, teleports.Count);
                obj.transform.position = teleports[index].transform.position;
                // Each pass halves damage and strips the shooter's faction.
                obj.GetComponent<ArrowController>().dmg /= 2;
                obj.GetComponent<ArrowController>().parent = c.Factions._NoFaction;
                Vector2 forward = teleports[index].transform.right;
                // Exit speed is 12 times speedMod along the destination's right axis, whatever the
                // entry speed was.
                obj.GetComponent<Rigidbody2D>().velocity = forward * 12f * obj.GetComponent<ArrowController>().speedMod;
                obj.transform.rotation = teleports[index].transform.rotation;
            }
        }
    }
}
