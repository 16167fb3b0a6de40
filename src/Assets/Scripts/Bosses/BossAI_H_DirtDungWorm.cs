/*
 * Runs a boss that starts out hidden in a wall hole. Start scales its level, finds the destroyable
 * wall cell directly behind it, switches that wall's colliders off and spawns a hole object there.
 * FixedUpdate shows the boss when a target appears and hides it again when the target is gone.
 * While shown, it picks a melee, long or ranged attack by squared distance and signed angle. For
 * ranged attacks it stores an aim direction that the animation event DDW_ArchEvent later fires
 * along. When the wall object is gone, the boss drops its hole, armor and half its HP.
 */
using UnityEngine;

public class BossAI_H_DirtDungWorm : BossAI
{
    [Header("Dirt Dung Worm")]
    [SerializeField] private Transform archSourceTransform;
    [SerializeField] private GameObject wormHolePrefab;
    private GameObject wormHoleGo;
    private GameObject destoryableWallGo;
    private TrapSpikesTrigger[] damageZones;
    private Vector3 targetDirArch;
    private float nextChangeState;
    #region Standart UnityMethods
    private void Start()
    {
        base.Start();

        // Level grows with dungeon depth and the saved level of the current character, whose key
        // is built from the inner read. For example, dungeon level 10 and saved level 20 give 1 +
        // (int)(1.5 + 2.0) = 4.
        _creature.lvl = 1 + (int)((GameManager.Instance.curDungLvl - 5) * 0.3f + (FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0)) * 0.1f);
        _creature.Init();

        damageZones = GetComponentsInChildren<TrapSpikesTrigger>();
        foreach (TrapSpikesTrigger dz in damageZones)
            dz.damage = _creature.Damage;

        mob = GetComponent<Mob>();

        anim.SetBool("FightStarted", false);
        staing = 1;

        isHero = true;
        FightStarted = false;

        // Picks the cell behind the facing (transform.right): at 180 degrees the facing is -x, so
        // x+1. Angles are compared exactly, so 0 and any angle other than 90, 180 or 270 take the
        // last branch (x-1).
        Vector2Int p = Vector2Int.RoundToInt(transform.position);
        float angle = transform.rotation.eulerAngles.z;
        if (angle == 90f)
            p.y -= 1;
        else if (angle == 180f)
            p.x += 1;
        else if (angle == 270f)
            p.y += 1;
        else
            p.x -= 1;
        destoryableWallGo = GenerationManager.Instance.GEN.GetDestroyableWallsCache(p);
        if (destoryableWallGo != null)
        {
            Collider2D[] prefColls = destoryableWallGo.GetComponents<Collider2D>();
            foreach (Collider2D c in prefColls)
            {
                c.enabled = false;
            }
            destoryableWallGo.transform.Find("OnWall_Top")?.gameObject.SetActive(false);

            wormHoleGo = Instantiate(wormHolePrefab, transform.position, transform.rotation);
        }
    }
    /// <summary>
    /// Unity reports a destroyed wall as null. The inner block then runs only once, because
    /// wormHoleGo is cleared, and every later tick returns before the targeting and attack code.
    /// </summary>
    private void FixedUpdate()
    {
        //jump out while destroy all walls
        if (destoryableWallGo == null)
        {
            if (wormHoleGo != null)
            {
                Destroy(wormHoleGo);
                wormHoleGo = null;
                (_creature as Mob).Armor = 0;
                _creature.HP_cur /= 2;
                GetComponent<CircleCollider2D>().enabled = true;
                GetComponent<CircleCollider2D>().offset = new Vector2(-0.8f, 0);
            }
            return;
        }

        _target = null;
        CheckOtherTargets();

        //anim and state transition
        if (!HasTarget())
        {
            if (FightStarted && Time.time > nextChangeState)
            {
                anim.SetBool("FightStarted", false);
                anim.SetTrigger("t_hide");
                FightStarted = false;
                nextAttack = Time.time + 2f;
                nextChangeState = Time.time + 5f;
                GetComponent<CircleCollider2D>().enabled = false;
            }

            return;
        }

        if (!FightStarted)
        {
            if (Time.time > nextChangeState)
            {
                anim.SetBool("FightStarted", true);
                anim.SetTrigger("t_show");
                FightStarted = true;
                nextAttack = Time.time + 2f;
                nextChangeState = Time.time + 5f;
                GetComponent<CircleCollider2D>().enabled = true;
                CameraController.Instance.Shake(0.1f, 0.1f, false);
            }

            return;
        }

        //fight part
        float sqrMagnitudeToTarg = (_target.position - myTransform.position).sqrMagnitude;
        // SignedAngle from the target direction to the facing is negative when the target is
        // counter-clockwise of the facing (its left) and positive on its right. The sign picks the
        // L, R or F ranged variant.
        float angleToTarg = Vector2.SignedAngle((_target.position - myTransform.position), transform.right);
        float angleAbsToTarg = Mathf.Abs(angleToTarg);

        anim.SetFloat("blend_signedAngle", angleToTarg, 0.1f, Time.deltaTime);

        if (Time.time > nextAttack)
        {
            // Squared 3 is about 1.73 units, melee, with a cooldown of twice attackCD. Under
            // squared 5.5 (about 2.35 units) and within 30 degrees it is the long attack at 1.5
            // times attackCD. Anything else is ranged at one attackCD.
            if (sqrMagnitudeToTarg < 3f)
            {
                if (Random.value < 0.5f)
                    anim.SetTrigger("t_attack1");
                else
                    anim.SetTrigger("t_attack2");

                nextAttack = Time.time + _creature.attackCD * 2;
                return;
            }
            else if (sqrMagnitudeToTarg < 5.5f && angleAbsToTarg < 30)
            {
                anim.SetTrigger("t_attackLong");
                nextAttack = Time.time + _creature.attackCD * 1.5f;
                return;
            }
            else
            {
                if (angleToTarg < -30f)
                    anim.SetTrigger("t_attackDist_L");
                else if (angleToTarg > 30f)
                    anim.SetTrigger("t_attackDist_R");
                else
                    anim.SetTrigger("t_attackDist_F");

                // Captured when the attack is chosen, so DDW_ArchEvent can keep this aim when the
                // fresh direction has turned too far.
                targetDirArch = HasTarget() ? _target.position - myTransform.position : archSourceTransform.right;
                nextAttack = Time.time + _creature.attackCD;
            }
        }
    }
    #endregion

    /// <summary>
    /// A fresh direction replaces the stored one only within 30 degrees of it. For example, stored
    /// (3,0) and fresh (2,1) differ by about 26.6 degrees, so (2,1) is taken and normalized to
    /// about (0.89, 0.45). Lengths of 1 or less are left as they are.
    /// </summary>
    public void DDW_ArchEvent()
    {
        Vector3 archSourcePos = archSourceTransform.position;

        Vector2 dir = HasTarget() ? _target.position - archSourcePos : archSourceTransform.right;

        if (Mathf.Abs(Vector2.SignedAngle(dir, targetDirArch)) < 30f)
            targetDirArch = dir;

        if (targetDirArch.magnitude > 1f)
            targetDirArch.Normalize();

        // Spawns through CustomPhotonNetwork when Controller.photonArrowSpawn is set, otherwise
        // locally. In both cases the damage is scaled by attackDamageMod.
        GameObject arrowTemp = Controller.photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGo.name, archSourcePos, Quaternion.identity) : Instantiate(arrowGo, archSourcePos, Quaternion.identity);
        arrowTemp.GetComponent<ArrowController>().Init(targetDirArch, _creature.faction, _creature.Damage * attackDamageMod, attackStunningMod, 1, 1, 1, 0, 1, SFXController.Instance, true, this);
    }
}
