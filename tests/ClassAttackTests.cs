// The classes' speed, strength and special attacks and their skill variants, through mouse keys on the ambush floor.
using System.Linq;
using UnityEngine;
using Xunit;

public class ClassAttackTests
{
    // the class's player on the ambush floor (PC input), a rat (of level 4) locked one step to its right
    static Mob Ambush(int cls, string skillKey = null, int skill = 0, int level = 4)
    {
        World.Start("_ambush", d =>
        {
            // Input 3 is PC input, so the mouse and key presses below drive the player.
            PlayerPrefs.SetInt("input", 3);
            FileBasedPrefs.SetInt("curChar", cls);
            // The key joins prefix, class and slot: class 3 with "_spc" writes "curSkill3_spc".
            // With no skillKey nothing is written and the class keeps its default variant.
            if (skillKey != null)
                FileBasedPrefs.SetInt("curSkill" + cls + skillKey, skill);
        });
        // Ten frames let the floor spawn the player before Player_Mine is asked for it.
        World.Frames(10);
        Character p = GameManager.Instance.Player_Mine(true);
        // 0.8 units to the right is well inside the lock range, which drops beyond about 4 units.
        Mob rat = Object.Instantiate(Floors.Mobs[0], p.transform.position + new Vector3(0.8f, 0), Quaternion.identity).GetComponent<Mob>();
        // The level is set before Init so that Init builds the rat's stats from it.
        rat.lvl = level;
        rat.Init();
        // Registered so the GameManager counts it like a floor mob.
        GameManager.Instance.AddMob(rat.GetComponent<AIController>());
        World.Frames(2);
        // F locks the rat as playerTarget, and the attacks aim at it.
        Hold(KeyCode.F, 1);
        return rat;
    }

    static void Hold(KeyCode key, int frames)
    {
        Input.PressKey(key);
        World.Frames(frames);
        Input.ReleaseKey(key);
        // One frame after the release lets the release register before the next step.
        World.Frames(1);
    }

    [Theory]
    [InlineData(1, KeyCode.Mouse0)]
    [InlineData(1, KeyCode.Mouse1)]
    [InlineData(2, KeyCode.Mouse0)]
    [InlineData(2, KeyCode.Mouse2)]
    [InlineData(3, KeyCode.Mouse0)]
    [InlineData(3, KeyCode.Mouse1)]
    [InlineData(3, KeyCode.Mouse2)]
    [InlineData(4, KeyCode.Mouse0)]
    [InlineData(4, KeyCode.Mouse1)]
    [InlineData(5, KeyCode.Mouse0)]
    [InlineData(2, KeyCode.Mouse2, "_spc", 2)]
    [InlineData(0, KeyCode.Mouse1, "_str", 1)]
    [InlineData(0, KeyCode.Mouse1, "_str", 2)]
    [InlineData(4, KeyCode.Mouse1, "_str", 1)]
    [InlineData(4, KeyCode.Mouse1, "_str", 2)]
    [InlineData(1, KeyCode.Mouse2, "_spc", 2)]
    [InlineData(3, KeyCode.Mouse2, "_spc", 1)]
    [InlineData(5, KeyCode.Mouse0, "_spd", 1)]
    public void ClassAttackHurtsMobAndCostsStamina(int cls, KeyCode key, string skillKey = null, int skill = 0)
    {
        Mob rat = Ambush(cls, skillKey, skill);
        Character p = GameManager.Instance.Player_Mine(true);
        Assert.Equal(rat, p.ctrl.playerTarget);
        float st = p.ST_cur;
        Hold(key, 4);
        Assert.True(p.ST_cur < st, "stamina spent");
        // The hit can land after the stamina is paid, for example an arrow still in flight, so HP
        // is checked later.
        World.Frames(20);
        Assert.True(rat.HP_cur < rat.HP_max, "mob hurt");
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData(3, KeyCode.Mouse2, "HunterSign", "_spc", 2)]
    [InlineData(3, KeyCode.Mouse1, "Slowly", "_str", 2)]
    [InlineData(4, KeyCode.Mouse2, "damageMod")]
    [InlineData(5, KeyCode.Mouse1, "MP_Seal")]
    [InlineData(5, KeyCode.Mouse1, "NecroLife", "_str", 1)]
    [InlineData(0, KeyCode.Mouse0, "Bleeding", "_spd", 2)]
    [InlineData(0, KeyCode.Mouse1, "Stun", "_str", 1)]
    [InlineData(0, KeyCode.Mouse2, "DamageMirror", "_spc", 0)]
    [InlineData(0, KeyCode.Mouse2, "PushOnEnemyAttack", "_spc", 1)]
    [InlineData(0, KeyCode.Mouse2, "UndeadStunOnAttack", "_spc", 2)]
    [InlineData(2, KeyCode.Mouse1, "Control", "_str", 1)]
    [InlineData(4, KeyCode.Mouse2, "ArmorDefence_Mod", "_spc", 1)]
    public void AttackPutsItsEffect(int cls, KeyCode key, string effect, string skillKey = null, int skill = 0)
    {
        Mob rat = Ambush(cls, skillKey, skill, 0); // a rat of level 0: the wizard's control takes mobs up to his level
        Character p = GameManager.Instance.Player_Mine(true);
        rat.HP_cur = rat.HP_max = 1000f; // lives through the swings a chance effect may take
        p.Immortal = true; // and the player through the ambush's rats, whose bites could kill him and load the floor again
        // Up to 40 swings until the effect shows on the rat or on the player. Some effects are the
        // player's own buffs, and some come only by chance.
        for (int i = 0; i < 40 && !rat.buffsList.Concat(p.buffsList).Any(e => (e as Debuff)?.debuffType.ToString() == effect || (e as Buff)?.buffType.ToString() == effect); i++)
        {
            // Stamina is refilled each swing so a chance effect is never cut short by running out.
            p.ST_cur = p.ST_max;
            Hold(key, 2);
            World.Frames(30);
        }
        Assert.Contains(rat.buffsList.Concat(p.buffsList), e => (e as Debuff)?.debuffType.ToString() == effect || (e as Buff)?.buffType.ToString() == effect);
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData(1, "_spd", 0, KeyCode.Mouse0, 1)]
    [InlineData(1, "_spd", 2, KeyCode.Mouse0, 3)]
    [InlineData(3, "_str", 1, KeyCode.Mouse1, 2)]
    public void SkillVariantShootsItsArrows(int cls, string skillKey, int skill, KeyCode key, int arrows)
    {
        Ambush(cls, skillKey, skill);
        Hold(key, 2);
        World.Frames(20);
        // Every arrow in the scene is counted, so the expected number is what one press fires.
        Assert.Equal(arrows, Object.FindObjectsOfType<ArrowController>().Length);
    }

    [Fact]
    public void WizardStrengthTogglesMagicShield()
    {
        Ambush(2);
        PlayerController pc = GameManager.Instance.Player_Mine(true).ctrl;
        Hold(KeyCode.Mouse1, 2);
        Assert.True(pc.wizShield.activeSelf);
        World.Frames(60);
        Hold(KeyCode.Mouse1, 2);
        Assert.False(pc.wizShield.activeSelf);
    }

    [Fact]
    public void ArcherRollJumpsBackForItsStamina()
    {
        Ambush(1, "_spc", 1);
        Character p = GameManager.Instance.Player_Mine(true);
        float x = p.transform.position.x, st = p.ST_cur;
        Hold(KeyCode.Mouse2, 2);
        Assert.True(p.transform.position.x < x - 1f, "rolled back, away from the mob on its right");
        // The half-unit tolerance allows the stamina to move a little besides the roll's price.
        Assert.Equal(st - p.attackSTPrice, p.ST_cur, 0.5f);
    }

    [Fact]
    public void WarriorBlockTakesMostOfAHitOnStamina()
    {
        Mob rat = Ambush(0);
        Character p = GameManager.Instance.Player_Mine(true);
        // The block is held down while the hit lands.
        Input.PressKey(KeyCode.Mouse2);
        World.Frames(2);
        float hp = p.HP_cur, st = p.ST_cur;
        p.SetDamage(10f, 0f, false, rat.ctrl);
        Assert.True(st - p.ST_cur > 0f, "stamina spent on the block");
        // HP must drop by at least 0.01 and by no more than 30% of the stamina paid: 10 stamina
        // spent allows up to 3 HP.
        Assert.InRange(hp - p.HP_cur, 0.01f, (st - p.ST_cur) * 0.3f);
        Input.ReleaseKey(KeyCode.Mouse2);
    }
}
