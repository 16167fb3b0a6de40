// The healing spring and plasma blood (HealthRegen, ManaRegen), the roll's lock (LockMove), windows closing with their animation (DisableOnExit).
using UnityEngine;
using Xunit;

public class TerrainTests
{
    static Character Floor(string scene = "_ambush")
    {
        World.Start(scene, d => PlayerPrefs.SetInt("input", 3));
        World.Frames(10);
        return GameManager.Instance.Player_Mine(true);
    }

    [Fact]
    public void SpringOfTheHandMadeRoomHealsFiveAndPlasmaBloodTwoStaminaASecondOverTheNaturalRegen()
    {
        // These generator settings favour the hand-made room, and World.Floor retries until the
        // spring exists.
        GameObject spring = World.Floor("floor_catacombs", 1, "HealthSpring", gen => { gen.changeOfAltGeneration = 1f; gen.changeOfManualRoom = 0.4f; });
        Character p = GameManager.Instance.Player_Mine(true);
        foreach (AIController mob in Object.FindObjectsOfType<AIController>())
            mob.gameObject.SetActive(false); // the floor's mobs, which would hit the player by the spring
        // The first 60 frames measure the natural regen alone. The second 60 add the spring and
        // the blood, so the difference is theirs: 5 HP and 2 stamina, within 0.2.
        p.HP_cur = 10f;
        p.ST_cur = 0f;
        World.Frames(60);
        float hp = p.HP_cur - 10f, st = p.ST_cur;
        p.transform.position = spring.transform.position;
        BloodManager.Instance.SpawnBlood(BloodManager.BloodType.plasma, p.transform.position, 0f);
        p.HP_cur = 10f;
        p.ST_cur = 0f;
        World.Frames(60);
        Assert.Equal(hp + 5f, p.HP_cur - 10f, 0.2f);
        Assert.Equal(st + 2f, p.ST_cur, 0.2f);
    }

    [Fact]
    public void RollLocksMovingUntilItEnds()
    {
        Character p = Floor();
        Input.PressKey(KeyCode.A);
        World.Frames(2);
        Input.PressKey(KeyCode.Space);
        World.Frames(2);
        Input.ReleaseKey(KeyCode.Space);
        Input.ReleaseKey(KeyCode.A);
        // While rolling, the player cannot move and its mass is 1. After 40 frames the roll has
        // ended and the mass is back to 0.01.
        Assert.False(p.ctrl.canMove);
        Assert.Equal(1f, p.GetComponent<Rigidbody2D>().mass);
        World.Frames(40);
        Assert.True(p.ctrl.canMove);
        Assert.Equal(0.01f, p.GetComponent<Rigidbody2D>().mass);
    }

    [Fact]
    public void ClosedChestScreenTurnsOffWhenItsHideAnimationEnds()
    {
        Character p = Floor("_shop");
        p.transform.position = World.Find("HomeChest").transform.position;
        World.Frames(5);
        Assert.True(Commands.Click("UseButton"));
        World.Frames(2);
        GameObject screen = World.Find("ChestScreen");
        Assert.True(Commands.Click("ChestClose"));
        World.Frames(2);
        // Two frames after closing, the hide animation is still playing, so the screen stays on.
        // It turns off within 15 more frames.
        Assert.True(screen.activeSelf);
        World.Frames(15);
        Assert.False(screen.activeSelf);
    }
}
