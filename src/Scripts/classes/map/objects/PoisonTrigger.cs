/*
 * A poison cloud trigger. With UsePoisoning on, it applies AttackDebuff through AddPoison to
 * characters and to mobs whose class is listed. With it off, it slowly heals a player who has the
 * bloodsucker effect. Init fills the class list and can tint the cloud at random.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoisonTrigger : MonoBehaviour
{
    public List<Mob.MobClassess> classes;
    public float damage = 5f;
    public float time = 1f;

    public Debuff AttackDebuff;

    public bool defaultPoison;
    public bool UsePoisoning;

    public void Init(float _dmg, float _time, bool defaultTargets = true)
    {
        damage = _dmg;
        time = _time;
        // Init replaces the class list rather than extending it; pass defaultTargets false and
        // call AddClass to choose the targets.
        classes = new List<Mob.MobClassess>();
        if (defaultTargets)
        {
            AddClass(Mob.MobClassess.animal);
            AddClass(Mob.MobClassess.humanoid);
            AddClass(Mob.MobClassess.mutant);
        }
        //визуально генерируется случайное облако отравы
        if (defaultPoison)
        {
            float red = Random.Range(0f, 0.5f), blue = Random.Range(0f, 0.2f);
            // Red and blue share one value in 0..0.2 while green stays in 0.5..1, so the tint is
            // always greenish.
            GetComponent<SpriteRenderer>().color = new Color(blue, 1 - red, blue, Random.Range(0.75f, 1f));
            GetComponent<CircleCollider2D>().enabled = true;
        }
    }

    public void AddClass(Mob.MobClassess mobClass)
    {
        classes.Add(mobClass);
    }

    private void OnTriggerStay2D(Collider2D coll)
    {
        if (UsePoisoning && coll.GetComponent<Creature>())
        {
            // Characters are poisoned whatever the class list holds.
            if (coll.GetComponent<Character>() || classes.Contains(coll.GetComponent<Mob>().mobClass))
            {
                coll.GetComponent<Creature>().AddPoison(AttackDebuff);
            }
        }
        else
        if (!UsePoisoning && coll.gameObject.CompareTag("Player") &&  coll.TryGetComponent(out Character c) && c.eff_bloodsucker)
        {
            // Adds a fixed 0.002 HP per stay callback, not scaled by time.
            c.HP_cur += 0.002f;
        }
    }
}
