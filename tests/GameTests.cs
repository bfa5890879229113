using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scene is one static world, so no two tests may play at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static RingLogic[] Rings() =>
        GameObject.FindGameObjectsWithTag("Ring").Select(o => o.GetComponent<RingLogic>()).ToArray();

    [Fact]
    public void TitleScreenShowsSixStillRings()
    {
        LogicScript logic = Game.BuildScene();
        Scene.Frame();

        float x = 5 * 16 / 9f * 0.35f;
        var places = new[] { (-x, 1.25f), (0, 2.5f), (x, 1.25f), (x, -1.25f), (0, -2.5f), (-x, -1.25f) };
        RingLogic[] rings = Rings();
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, rings.Select(r => r.ringColor));
        for (int i = 0; i < 6; i++)
        {
            Assert.Equal(places[i].Item1, rings[i].transform.position.x, 3);
            Assert.Equal(places[i].Item2, rings[i].transform.position.y, 3);
            Assert.Equal(logic.getRingColor(i + 1), rings[i].spriterender.color);
        }
        Assert.True(logic.title.activeSelf);
        Assert.Equal(0.5f, logic.timeBar.transform.localScale.x);
        Assert.Equal(new Color(1, 0, 0, 60 / 255f), logic.timeBar.GetComponent<Image>().color);

        Game.Play("frames 30");
        Assert.Equal(rings.Select(r => r.transform.position), Rings().Select(r => r.transform.position));
        Assert.Equal(500, logic.playerTime);
    }
}
