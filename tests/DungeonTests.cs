// Dungeon floors: generation and stairs.
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class DungeonTests
{
    [Fact]
    public void CatacombsFloorIsGeneratedWithPlayerStairsAndMobs()
    {
        Character p = CombatTests.Floor();
        Generation gen = Generation.Instance;
        Assert.True(gen.tilemap_Floor.GetUsedTilesCount() > 0 && gen.tilemap_Walls.GetUsedTilesCount() > 0 && gen.tilemap_Minimap.GetUsedTilesCount() > 0);
        Assert.Single(Object.FindObjectsOfType<UO_Stairs>());
        Assert.Equal(gen.floorTile, gen.tilemap_Floor.GetTile(Vector3Int.FloorToInt(p.transform.position)));
        // rooms is private and read by reflection; renaming the field breaks this line.
        var rooms = ((System.Collections.IList)typeof(Generation).GetField("rooms", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gen)).Cast<Generation.Room>().ToList();
        // The player stands at the first room's centre with each axis cut to an integer: a centre
        // of 10.5 gives 10.
        Assert.Equal(new Vector2((int)rooms[0].centerX, (int)rooms[0].centerY), (Vector2)p.transform.position);
        Assert.NotEmpty(GameManager.Instance.mobsGo);
        // the generated rooms' mobs; a hand-made room's RandomMob levels its mob unclamped
        var handMade = rooms.Where(r => r.manualRoom != null).ToList();
        // Mobs within one cell of a hand-made room are left out of the level range check.
        Assert.All(GameManager.Instance.mobsGo.Where(m => !handMade.Any(r => m.transform.position.x >= r.x1 - 1 && m.transform.position.x <= r.x2 + 1 && m.transform.position.y >= r.y1 - 1 && m.transform.position.y <= r.y2 + 1)),
            m => Assert.InRange(m.GetComponent<Mob>().lvl, 4, 25));
        FileBasedPrefs.SetInt("besty_count_rat", 1); // known mobs: no bestiary message over the floor's
        FileBasedPrefs.SetInt("besty_count_skeleton", 1);
        for (int pass = 0; pass < 3 && GameManager.Instance.mobsGo.Count > 0; pass++) // a poisonous rat's upper splits it into small rats on death
        {
            foreach (GameObject mob in GameManager.Instance.mobsGo.ToArray())
                mob.GetComponent<Mob>().SetDamage(1e6f);
            World.Frames(2);
        }
        Assert.Equal("Catacombs\nFloor cleared!", GameManager.Instance.MessageText.text);
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData(2, "floor_catacombs", 3)]
    [InlineData(5, "floor_catacombsBoss", 1)]
    public void CatacombsStairsLeadDeeperThenToTheBoss(int deep, string next, int nextDeep)
    {
        // Depth 2 leads to depth 3 of the catacombs. Depth 5 leads to the boss floor, which starts
        // again at depth 1.
        World.Start("floor_catacombs", d => { PlayerPrefs.SetInt("input", 3); PlayerPrefs.SetInt("curDeep", deep); });
        World.Frames(10);
        GameManager.Instance.Player_Mine(true).transform.position = Object.FindObjectOfType<UO_Stairs>().transform.position;
        World.Frames(3);
        Commands.Key("E", 1); // the use key (PlayerActions.Confirm)
        World.Frames(5);
        Assert.Equal(nextDeep, PlayerPrefs.GetInt("curDeep"));
        Assert.Equal(next, FileBasedPrefs.GetString("loc"));
    }
}
