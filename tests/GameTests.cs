/*
 * Tests the game through Game.BuildScene and Game.Play, asserting on LogicScript fields, the rings
 * and the tagged objects. Each test rebuilds the one static scene, so the tests run one at a time.
 * Title and StartRound give two common starting points. Clicks are screen pixels on 1920 × 1080
 * with a world half-height of 5 and a half-width of about 8.89, so (960, 810) is world (0, 2.5),
 * the top title ring, and (960, 270) is (0, -2.5), the bottom one.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scene is one static world, so no two tests may play at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Only active objects are returned, so the inactive templates never count.
    /// </summary>
    static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);

    /// <summary>
    /// One frame runs each Start, so the title rings exist when this returns.
    /// </summary>
    static LogicScript Title()
    {
        LogicScript logic = Game.BuildScene();
        Scene.Frame();
        return logic;
    }

    /// <summary>Selects and pops the orange title ring, which starts a round.</summary>
    static LogicScript StartRound()
    {
        LogicScript logic = Title();
        Game.Play("left 960 810");
        Game.Play("right");
        return logic;
    }

    [Fact]
    public void TitleScreenShowsSixStillRings()
    {
        LogicScript logic = Game.BuildScene();
        Scene.Frame();

        // 35% of the half-width 8.889 gives x ≈ 3.111, and the six places run from the upper left,
        // top and upper right to the lower right, bottom and lower left.
        float x = 5 * 16 / 9f * 0.35f;
        var places = new[] { (-x, 1.25f), (0, 2.5f), (x, 1.25f), (x, -1.25f), (0, -2.5f), (-x, -1.25f) };
        RingLogic[] rings = Game.Rings();
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, rings.Select(r => r.ringColor));
        for (int i = 0; i < 6; i++)
        {
            Assert.Equal(places[i].Item1, rings[i].transform.position.x, 3);
            Assert.Equal(places[i].Item2, rings[i].transform.position.y, 3);
            Assert.Equal(logic.getRingColor(i + 1), rings[i].spriterender.color);
        }
        Assert.True(logic.title.activeSelf);
        // The bar at 0.5 fits a time of 500 over a maximum of 1000, the same playerTime / 1000
        // relation asserted later.
        Assert.Equal(0.5f, logic.timeBar.transform.localScale.x);
        Assert.Equal(new Color(1, 0, 0, 60 / 255f), logic.timeBar.GetComponent<Image>().color);

        Game.Play("frames 30");
        Assert.Equal(rings.Select(r => r.transform.position), Game.Rings().Select(r => r.transform.position));
        Assert.Equal(500, logic.playerTime);
    }

    [Fact]
    public void LeftClickSelectsFreeRingsInRangeAndHoldsTheirScoreUntilThePop()
    {
        LogicScript logic = Title();
        // With the default range, a click at the world origin reaches no ring.
        Game.Play("left 960 540");
        Assert.Empty(Tagged("Bracket"));

        Game.Play("left 960 810");
        // The second click on the held ring changes nothing: the ring keeps colour -2 and its two
        // brackets, one flipped by a scale of (-1, -1, 1).
        Game.Play("left 960 810");
        Assert.Equal(new[] { 1, -2, 3, 4, 5, 6 }, Game.Rings().Select(r => r.ringColor));
        GameObject[] brackets = Tagged("Bracket");
        Assert.Equal(2, brackets.Length);
        Assert.Equal(new Vector3(-1, -1, 1), brackets[1].transform.localScale);
        Assert.Equal((0f, 500f), (logic.playerScore, logic.playerTime));

        // Score and time change only when the right click pops the ring: 0 to 20 and 500 to 550.
        Game.Play("right");
        Assert.Equal((20f, 550f), (logic.playerScore, logic.playerTime));
    }

    [Fact]
    public void RightClickPopsTheSelectionBanksItAndStartsTheRound()
    {
        LogicScript logic = Title();
        Game.Play("right");
        Assert.False(logic.startGame);
        Assert.True(logic.title.activeSelf);

        // Range 10 from the origin covers all six rings, giving two brackets each, 12 in all.
        logic.ringClickRange = 10;
        Game.Play("left 960 540");
        Assert.Equal(12, Tagged("Bracket").Length);
        Game.Play("right");

        Assert.Empty(Game.Rings());
        Assert.Empty(Tagged("Bracket"));
        Assert.Equal(Enumerable.Range(1, 6).Select(logic.getRingColor),
            Tagged("Explosion").Select(e => e.GetComponent<ParticleSystem>().startColor));
        // Popping all six rings gives a score of 210 and a time of 500 + 210 = 710.
        Assert.Equal((210f, 710f), (logic.playerScore, logic.playerTime));
        Assert.False(logic.title.activeSelf);
        Assert.True(logic.startGame);
        Assert.True(logic.globalWindX != 0 || logic.globalWindY != 0);
        int sum = logic.globalWindX + logic.globalWindY;
        // Integer halving of the wind sum times 100, or ±100 when the half is 0: wind (3, 2) sums
        // to 5 and gives 200, and wind (-1, 0) gives -100.
        Assert.Equal(sum / 2 != 0 ? sum / 2 * 100 : sum < 0 ? -100 : 100, logic.ringSpeed);
        // The score text catches up only on the next frame.
        Game.Play("frames 1");
        Assert.Equal("210", logic.text.text);
    }

    [Fact]
    public void WindDriftsFreeRingsBlowsNewOnesInAndChanges()
    {
        LogicScript logic = StartRound();
        Game.Play("left 960 270");
        RingLogic[] rings = Game.Rings();
        Vector3[] before = rings.Select(r => r.transform.position).ToArray();
        Game.Play("frames 60");
        for (int i = 0; i < rings.Length; i++)
        {
            Vector3 now = rings[i].transform.position;
            // Held rings, whose colour is negative, stay put; each other ring moves with the sign
            // of the wind on each axis.
            int held = rings[i].ringColor < 0 ? 0 : 1;
            Assert.Equal(held * System.Math.Sign(logic.globalWindX), System.Math.Sign(now.x - before[i].x));
            Assert.Equal(held * System.Math.Sign(logic.globalWindY), System.Math.Sign(now.y - before[i].y));
        }

        logic.spawnRate = 1;
        rings = Game.Rings();
        // A ring moved to x = 100 is gone after one frame, and with spawnRate 1 one ring blows in
        // for each nonzero wind axis. It starts 10 units beyond the upwind edge, at an x of ±18.89
        // or a y of ±15.
        rings[0].transform.position = new Vector3(100, 0);
        Game.Play("frames 1");
        RingLogic[] blownIn = Game.Rings().Except(rings).ToArray();
        Assert.DoesNotContain(rings[0], Game.Rings());
        float edgeX = 5 * 16 / 9f + 10, edgeY = 5 + 10;
        Assert.Equal((logic.globalWindX != 0 ? 1 : 0) + (logic.globalWindY != 0 ? 1 : 0), blownIn.Length);
        Assert.All(blownIn, r => Assert.True(
            r.transform.position.x == -System.Math.Sign(logic.globalWindX) * edgeX ||
            r.transform.position.y == -System.Math.Sign(logic.globalWindY) * edgeY));

        // Zeroing updateTime makes the wind change on the next frame.
        logic.updateTime = 0;
        Game.Play("frames 1");
        Assert.Equal(1, logic.windCount);
    }

    [Fact]
    public void TimeDrainsByTheSelectionAndWindAndLevelsRiseAtTheCap()
    {
        LogicScript logic = StartRound();
        logic.ringClickRange = 100;
        Game.Play("left 960 540");
        int selected = Game.Rings().Count(r => r.ringColor < 0);
        float time = logic.playerTime;
        // For two frames the time holds; draining starts only once selectedTime is zeroed.
        Game.Play("frames 2");
        Assert.Equal(time, logic.playerTime);

        logic.selectedTime = 0;
        logic.windCount = 2;
        Game.Play("frames 1");
        // One frame with windCount 2 drains (selected + 0.2) × 0.1: with 3 rings selected, that is
        // 0.32.
        Assert.Equal(time - (selected + 0.2f) * 0.1f, logic.playerTime, 3);
        Assert.Equal(logic.playerTime / 1000, logic.timeBar.transform.localScale.x, 5);

        // A time of 1500, over the 1000 cap, raises the level to 2 with a cap of 2000 and changes
        // the bar colour.
        logic.playerTime = 1500;
        Game.Play("frames 2");
        Assert.Equal((2, 2000f), (logic.playerLevel, logic.playerMaxTime));
        Assert.Equal(new Color(1, 165 / 255f, 0, 60 / 255f), logic.timeBar.GetComponent<Image>().color);
    }

    [Fact]
    public void RunningOutOfTimeBurstsEveryRingAndBringsBackTheTitle()
    {
        LogicScript logic = StartRound();
        Game.Play("left 960 270");
        Color[] colors = Game.Rings().Select(r => logic.getRingColor(r.ringColor)).ToArray();
        // A huge spawnRate keeps new rings out of the burst count, and a time of -1 ends the
        // round.
        logic.spawnRate = int.MaxValue;
        logic.playerTime = -1;
        Game.Play("frames 1");

        // The first explosion comes from StartRound's pop and is skipped; the rest match the rings
        // in order.
        Assert.Equal(colors, Tagged("Explosion").Skip(1).Select(e => e.GetComponent<ParticleSystem>().startColor));
        Assert.Empty(Tagged("Bracket"));
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Game.Rings().Select(r => r.ringColor));
        Assert.True(logic.title.activeSelf);
        Assert.False(logic.startGame);
        Assert.Equal((0, 0), (logic.globalWindX, logic.globalWindY));
        Assert.Equal((500f, 1000f), (logic.playerTime, logic.playerMaxTime));
    }

    [Fact]
    public void MiddleClickSpawnsARingAtTheMouse()
    {
        Title();
        // Pixel (1440, 540) is world (4.44, 0), half the half-width to the right.
        Game.Play("middle 1440 540");
        RingLogic ring = Game.Rings().Last();
        Assert.Equal(7, Game.Rings().Length);
        Assert.Equal(new Vector3(5 * 16 / 9f / 2, 0, 0), ring.transform.position);
        Assert.InRange(ring.ringColor, 1, 6);
    }

    [Fact]
    public void ScrollAndMenuMoveTheSpinTargetAndMotorsFollowByOneAFrame()
    {
        LogicScript logic = Title();
        Game.Play("scroll 0.1");
        Assert.Equal(200, logic.ringSpeed);
        Game.Play("menu Global Ringspeed up");
        Assert.Equal(300, logic.ringSpeed);
        Game.Play("scroll -0.1");
        Game.Play("menu Global Ringspeed down");
        Assert.Equal(100, logic.ringSpeed);
        // The target goes 200, 300, 200, 100 while the motors step one per frame from 100: 101,
        // 102, 103, then 102.
        Assert.All(Game.Rings(), r => Assert.Equal(102, r.hingeJoint2d.motor.motorSpeed));
    }

    [Fact]
    public void RingMenuChangesOneRingsSpeedAndColour()
    {
        Title();
        Game.Play("menu 2 Ring Speed up");
        Assert.Equal(new[] { 100f, 101, 100, 100, 100, 100 }, Game.Rings().Select(r => r.hingeJoint2d.motor.motorSpeed));
        Game.Play("menu 2 Ring Speed down");
        Game.Play("menu 2 Ring Speed down");
        Assert.Equal(99, Game.Rings()[1].hingeJoint2d.motor.motorSpeed);

        // Ring 6's colour wraps from 6 to 0, which is black.
        Game.Play("menu 6 Change Ring Color");
        Assert.Equal(0, Game.Rings()[5].ringColor);
        Assert.Equal(new Color(0, 0, 0), Game.Rings()[5].spriterender.color);
    }

    [Fact]
    public void RingColourIgnoresTheSignAndWrapsEverySix()
    {
        // No frame is needed, as getRingColor only maps a number: 7 gives the same colour as 1,
        // and -5 the same as 5.
        LogicScript logic = Game.BuildScene();
        Assert.Equal(new Color(1, 0, 0), logic.getRingColor(7));
        Assert.Equal(new Color(0, 0, 0), logic.getRingColor(0));
        Assert.Equal(new Color(0, 0, 1), logic.getRingColor(-5));
    }
}
