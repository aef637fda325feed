/*
 * Drives the game through Scene as the console program does, building a fresh scene in each test
 * and checking the board, the pools, the printed status and the sounds. Most actions go through
 * Scene.Act, which settles every routine; one test calls the grid and RunFrame directly to watch
 * the timing.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One class, so the tests run one after another: the game's singletons are static.
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this clears an ad flag left on by an earlier
    /// test.
    /// </summary>
    public GameTests()
    {
        AdsController.Instance.adReady = false;
    }

    static Grid Board()
    {
        return MainObjControl.Instance.grid;
    }

    static Unit[] Row(int row)
    {
        return Enumerable.Range(0, Board().col).Select(col => Board().map[row, col]).Where(u => u != null).ToArray();
    }

    static Unit[] Bricks(int row)
    {
        return Row(row).Where(u => u.type == Unit.Type.Brick).ToArray();
    }

    static void Play(int turns, string action)
    {
        for (int i = 0; i < turns; i++) Scene.Act(action);
    }

    static string Sounds(Action action)
    {
        // Console.Out is swapped for a StringWriter while the action runs, so the returned text
        // holds each sound line, such as sound LevelUp.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        action();
        Console.SetOut(console);
        return output.ToString();
    }

    [Fact]
    public void StartLaysOutSevenCentredColumnsFromTheCameraWidth()
    {
        Scene.Build(0);
        Camera cam = MainObjControl.Instance.camCtr.GetComponent<Camera>();
        // With size 5 and aspect 9/16 the visible width is 5.625; 96.5 % of it over 7 columns
        // gives about 0.7754 per brick.
        float brickWidth = cam.orthographicSize * cam.aspect * 2f * 0.965f / 7f;
        Assert.Equal(brickWidth, Board().brickPrefab.transform.localScale.x, 4);
        Assert.Equal(0f, Board().listPos[4, 3].x, 4);
        // Column 3 sits at x 0, so column 0 is three widths left, about -2.326; row 4 sits at y
        // 4.08.
        Assert.Equal(-3f * brickWidth, Board().listPos[4, 0].x, 4);
        Assert.Equal(4f * 1.02f, Board().listPos[4, 6].y, 4);
    }

    [Fact]
    public void NewLevelDealsATopLineAndMovesTheBoardDown()
    {
        Scene.Build(0);
        Assert.Contains("sound LevelUp", Sounds(() => Scene.Act("next 1")));
        Unit[] first = Row(7);
        Assert.InRange(first.Length, 1, 3);
        Assert.All(first, u => Assert.Equal("1", u.text.text));
        // The second level moves every unit down one row to its listPos slot and leaves row 8
        // empty.
        Scene.Act("next 1");
        Assert.Empty(Row(8));
        Assert.Equal(first, Row(6));
        Assert.All(first, u => Assert.Equal(Board().listPos[6, u.col], (Vector2)u.transform.position));
        Assert.Single(Row(7), u => u.type == Unit.Type.BallGif);
        Assert.All(Bricks(7), u => Assert.Equal("2", u.text.text));
    }

    [Fact]
    public void BallPickupsNumberTheLevelLessBallsAndPickupsAndAtMostFour()
    {
        Scene.Build(0);
        // Traced as the level less the argument less the pickups on the board, at most 4: levels 1
        // and 2 with 3 give none; level 3 with 0 gives 3; level 4 gives 4 - 0 - 3 = 1; level 21
        // gives 21 - 0 - 4, capped at 4, for 8 on the board.
        Play(2, "next 3");
        Assert.Equal(0, Board().sizeBallGif);
        Assert.DoesNotContain(Row(7), u => u.type == Unit.Type.BallGif);
        Scene.Act("next 0");
        Assert.Equal(3, Row(7).Count(u => u.type == Unit.Type.BallGif));
        Scene.Act("next 0");
        Assert.Equal(1, Row(7).Count(u => u.type == Unit.Type.BallGif));
        Board().level = 20;
        Scene.Act("next 0");
        Assert.Equal(4, Row(7).Count(u => u.type == Unit.Type.BallGif));
        Assert.Equal(8, Board().sizeBallGif);
    }

    [Fact]
    public void LinesKeepTheirBrickStarAndDoubleRules()
    {
        Scene.Build(0);
        // Lines are random, so the rules are checked over 30 fresh games; a brick holds the level,
        // or at levels 3 and 59 possibly double it.
        for (int game = 0; game < 30; game++)
        {
            Scene.Act("reset");
            Scene.Act("next 99");
            Assert.DoesNotContain(Row(7), u => u.type == Unit.Type.StarGif);
            for (int level = 1; level <= 3; level++)
            {
                if (level > 1) Scene.Act("next 99");
                Assert.InRange(Bricks(7).Length, 1, 3);
                Assert.All(Bricks(7), u => Assert.True(u.point == level || (level == 3 && u.point == 6)));
            }
            Board().level = 58;
            Scene.Act("next 99");
            Assert.All(Bricks(7), u => Assert.True(u.point == 59 || u.point == 118));
            Assert.InRange(Bricks(7).Count(u => u.point == 118), 0, 3);
        }
    }

    [Fact]
    public void APickupReachingTheBottomGoesBackToItsPoolAndIsReused()
    {
        Scene.Build(0);
        Scene.Act("next 0");
        GameObject ball = Row(7).Single(u => u.type == Unit.Type.BallGif).gameObject;
        foreach (Unit brick in Bricks(7)) Scene.Act("hit 7 " + brick.col);
        // Breaking the level-1 bricks first leaves only the pickup, which seven more levels carry
        // down to row 0; 99 keeps new lines free of ball pickups.
        Play(7, "next 99");
        Assert.Empty(Row(0));
        Assert.False(ball.activeSelf);
        Assert.Equal(0, Board().sizeBallGif);
        Scene.Act("next 0");
        // The next pickup is the same object, taken back from the ball pool.
        Assert.Contains(ball, Row(7).Select(u => u.gameObject));
    }

    [Fact]
    public void AHitLowersTheBrickAndAtZeroBreaksItIntoThePool()
    {
        Scene.Build(0);
        // At level 2 bricks hold 2 points: one hit leaves 1, and the second breaks the brick,
        // hides and pools it and shows one break effect in its colour.
        Play(2, "next 0");
        Unit brick = Bricks(7)[0];
        Unit pickup = Row(7).First(u => u.type == Unit.Type.BallGif);
        Assert.Contains("sound HitBrick", Sounds(() => Scene.Act("hit 7 " + brick.col)));
        Assert.Equal("1", brick.text.text);
        Color color = brick.GetComponent<SpriteRenderer>().color;
        Assert.Contains("sound BrickBreak", Sounds(() => Scene.Act("hit 7 " + brick.col)));
        Assert.Null(Board().map[7, brick.col]);
        Assert.False(brick.gameObject.activeSelf);
        Assert.Contains(brick, Board().listBrickDisable);
        GameObject boom = MainObjControl.Instance.boomCtr.listBoom.Single();
        Assert.Equal(color, boom.GetComponent<SpriteRenderer>().color);
        Assert.False(boom.activeSelf);
        Assert.Empty(Sounds(() => Scene.Act("hit 7 " + pickup.col)));
        Assert.Same(pickup, Board().map[7, pickup.col]);
    }

    [Fact]
    public void TheColourChangesEveryFivePointsAndRepeats()
    {
        Scene.Build(0);
        Scene.Act("next 1");
        Unit brick = Bricks(7)[0];
        SpriteRenderer sprite = brick.GetComponent<SpriteRenderer>();
        // The asserts fit a colour index of point / 5 modulo 3: 5 gives 1, 4 gives 0, 14 gives 2
        // and 15 gives 3 mod 3, which is 0.
        brick.SetPoint(5, true);
        Assert.Equal(brick.colorState[1], sprite.color);
        Scene.Act("hit 7 " + brick.col);
        Assert.Equal(brick.colorState[0], sprite.color);
        brick.SetPoint(14, true);
        Assert.Equal(brick.colorState[2], sprite.color);
        brick.SetPoint(15, true);
        Assert.Equal(brick.colorState[0], sprite.color);
    }

    [Fact]
    public void ResetPoolsEveryUnitAndDealsLevelOneAgainFromThePools()
    {
        Scene.Build(0);
        Play(2, "next 0");
        Unit[] units = Enumerable.Range(0, Board().row).SelectMany(Row).ToArray();
        int pooled = units.Count(u => u.type == Unit.Type.Brick);
        Scene.Act("reset");
        Assert.Equal(0, Board().level);
        Assert.Empty(Enumerable.Range(0, Board().row).SelectMany(Row));
        Assert.All(units, u => Assert.False(u.gameObject.activeSelf));
        Scene.Act("next 0");
        // Dealing level 1 takes its bricks from the pool first, so the pool shrinks by the bricks
        // dealt, but not below 0.
        Assert.Equal(Math.Max(0, pooled - Bricks(7).Length), Board().listBrickDisable.Count);
        Assert.Contains(Row(7).Single(u => u.type == Unit.Type.BallGif), units);
    }

    [Fact]
    public void EachNewLevelWritesTheLevelLabel()
    {
        Scene.Build(0);
        Play(2, "next 1");
        Assert.Contains("level 2  state", Scene.Show());
    }

    [Fact]
    public void ABrickAtTheBottomWaitsAQuarterSecondThenShowsTheLostPanel()
    {
        Scene.Build(0);
        Play(7, "next 1");
        // Called directly rather than through Act, so no frames run yet; after 16 frames, 0.32 s,
        // the lost panel is still hidden until Settle.
        Board().NewLevel(1);
        Assert.Equal(MainState.State.GameOver, MainState.GetState);
        for (int frame = 0; frame < 16; frame++) MonoBehaviour.RunFrame(Scene.FrameTime);
        Assert.Equal(MainState.State.Waiting, MainState.GetState);
        Assert.DoesNotContain("lost", Scene.Show());
        Scene.Settle();
        Assert.EndsWith("state GameOver  stars 0\nlost\n", Scene.Show());
        Scene.Act("star");
        Assert.EndsWith("state GameOver  stars 0\nlost\n", Scene.Show());
    }

    [Fact]
    public void StarsBuyOneContinueThatClearsTheBottomFourRows()
    {
        Scene.Build(20);
        Play(8, "next 1");
        // 20 stars at level 8 offer the star button, but no ad button since no ad is ready.
        Assert.EndsWith("state Waiting  stars 20\ncontinue: star no\n", Scene.Show());
        int bricks = Enumerable.Range(0, 4).Sum(row => Bricks(row).Length);
        Scene.Act("star");
        Assert.Equal(bricks, Board().listBrickDisable.Count);
        Assert.Empty(Enumerable.Range(0, 4).SelectMany(Row));
        // The continue cost 8 stars at level 8 and cleared the four bottom rows into the pool; the
        // loss four levels later ends the game without an offer.
        Assert.EndsWith("state Ingame  stars 12\n", Scene.Show());
        Play(4, "next 1");
        Assert.EndsWith("state GameOver  stars 12\nlost\n", Scene.Show());
    }

    [Fact]
    public void TheAdButtonContinuesWhenAnAdIsReady()
    {
        AdsController.Instance.adReady = true;
        Scene.Build(0);
        Play(8, "next 1");
        // With no stars only the ad button is offered, and the ready ad continues at once.
        Assert.EndsWith("continue: ad no\n", Scene.Show());
        Scene.Act("ad");
        Assert.Empty(Enumerable.Range(0, 4).SelectMany(Row));
        Assert.EndsWith("state Ingame  stars 0\n", Scene.Show());
    }

    [Fact]
    public void NoThanksClosesTheContinuePanelAndLoses()
    {
        Scene.Build(8);
        Play(8, "next 1");
        // Declining ends the game and keeps the 8 stars.
        Scene.Act("no");
        Assert.EndsWith("state GameOver  stars 8\nlost\n", Scene.Show());
    }
}
