using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene and one clock, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Presses Continue to leave the opening panel. When blocks are given, it calls InitGrid and
    /// then spawns each block at (x, y). With no blocks, it keeps the rows that Continue built.
    /// </summary>
    private static Player StartLevel(params (int x, int y, string type)[] blocks)
    {
        Player player = new Player();
        player.Run("continue");
        if (blocks.Length > 0) player.grid.InitGrid();
        foreach (var (x, y, type) in blocks) player.grid.SpawnBlock(x, y, type);
        return player;
    }

    /// <summary>
    /// The ?. gives null for an empty cell, so a test can check that a cell is empty and what type
    /// a filled cell holds in one call.
    /// </summary>
    private static string Type(Player player, int x, int y) =>
        player.grid.GetBlock(x, y)?.GetComponent<RockBlock>().type;

    /// <summary>
    /// Counts the filled cells in column x over every row, wherever they are. It is not the row
    /// index of the top block.
    /// </summary>
    private static int Height(Player player, int x) =>
        Enumerable.Range(0, GridController.HEIGHT).Count(y => player.grid.GetBlock(x, y) != null);

    [Fact]
    public void LevelStart_ContinueBuildsFiveRowsAndResumesTime()
    {
        Player player = new Player();
        Assert.Contains("Panel: Sector 1: The Collapsed Shaft [Continue]", player.Describe());
        Assert.Equal("Sector 1: The Collapsed Shaft", player.main.labelLevelName.text);
        // Before Continue the game is paused: the level's panel shows and the time scale is 0.
        Assert.Equal(0f, Time.timeScale);

        string screen = player.Run("continue");

        Assert.Contains("Panel: hidden", screen);
        Assert.Equal(1f, Time.timeScale);
        for (int x = 0; x < GridController.WIDTH; x++)
        {
            Assert.Equal(5, Height(player, x));
            Assert.Contains(Type(player, x, 4), new[] { "soft", "medium", "hard" });
        }
    }

    [Fact]
    public void Dig_HarryCracksGraniteTwiceThenBreaksItWithAnEffectThatEnds()
    {
        // A lone granite block takes three of Harry's clicks. The first changes its sprite to "g"
        // (textureHardBreak01), the second to "x" (textureHardBreak02), and the third removes it.
        Player player = StartLevel((0, 0, "hard"));
        // Captures Console output so the "[sound] … played" line that the AudioSource stub prints
        // can be checked.
        StringWriter output = new StringWriter();
        Console.SetOut(output);

        string screen = player.Run("click 0 0");

        Assert.Contains("[sound] Pickaxe played", output.ToString());
        Assert.Contains("Heroes: Harry harry swing", screen);
        Assert.Contains(" 0 g.....", screen);
        Assert.Contains(" 0 x.....", player.Run("click 0 0"));
        screen = player.Run("click 0 0");
        Assert.Null(player.grid.GetBlock(0, 0));
        Assert.Contains("GRANITE 1", screen);
        Assert.Contains("1-rated Cavern Excavator", screen);
        Assert.Contains("break effects: 1", screen);
        // Every click in this test costs Harry water: 100 − 3 × 5 = 85. The 5 per click matches
        // the water of 95 after one click in BarsAndShake.
        Assert.Equal(85f, player.main.harryWater);
        // One second is 60 frames. By then the ExplosionFX object is gone and Harry shows his idle
        // sprite again.
        Assert.Contains("break effects: 0", player.Run("wait 1"));
        Assert.Contains("Heroes: Harry harry idle", player.Describe());
    }

    [Fact]
    public void Click_DoesNothingOnCoveredOrEmptyCellsWhilePausedOrDuringRockfall()
    {
        Player player = StartLevel((0, 0, "soft"), (0, 1, "soft"));

        // These four clicks should all be refused: (0,0), which the test name counts as covered;
        // (3,0), which is empty; (0,1) while the time scale is 0; and (0,1) again while the timer
        // is stepping a rockfall. Both blocks stay and no water is spent.
        player.Run("click 0 0");
        player.Run("click 3 0");
        Time.timeScale = 0f;
        player.Run("click 0 1");
        Time.timeScale = 1f;
        player.timer.isTimerStepping = true;
        player.Run("click 0 1");

        Assert.Equal(2, Height(player, 0));
        Assert.Equal(100f, player.main.harryWater);
    }

    [Fact]
    public void CaveIn_CountsDownDrainsAirShiftsAndRefillsByTheNeighboursRule()
    {
        Player player = StartLevel((0, 0, "soft"), (0, 1, "hard"), (2, 0, "soft"));

        // 5 s is 300 frames, leaving 3 s on the countdown, shown in red. The next 3.1 s (186
        // frames) passes the cave-in.
        Assert.Contains("Timer: CAVE-IN IN 3 SEC (red", player.Run("wait 5"));
        player.Run("wait 3.1");
        // After the cave-in, Harry's air is 95, the block at (0,0) is gone and the granite from
        // row 1 now sits in row 2.
        Assert.Equal(95f, player.main.harryO2);
        Assert.Null(player.grid.GetBlock(0, 0));
        Assert.Equal("hard", Type(player, 0, 2));
        // One more second lets the refill finish. The column heights then match the fixed list,
        // and the countdown restarts at 8 s in yellow.
        player.Run("wait 1");

        Assert.Equal(new[] { 3, 4, 2, 3, 1, 1 }, Enumerable.Range(0, 6).Select(x => Height(player, x)));
        Assert.Contains("Timer: CAVE-IN IN 8 SEC (yellow)", player.Describe());
    }

    [Fact]
    public void Rockfall_BonusesAlternateWaterAndOxygen()
    {
        Player player = StartLevel();
        player.grid.InitGrid();
        // The two arguments are taken as the game's own level settings. With them, 1.6 s (96
        // frames) is enough for bonus blocks to fill row 0 in alternating water/oxygen order.
        player.timer.SetLevelConfig(0.5f, 1f);

        player.Run("wait 1.6");

        Assert.Equal(new[] { "water", "oxygen", "water", "oxygen", "water", "oxygen" },
            Enumerable.Range(0, 6).Select(x => Type(player, x, 0)));
    }

    [Fact]
    public void SecondMiner_WakesOnAirAndWaterChainsSandstoneAndHandsBackToHarry()
    {
        Player player = StartLevel((0, 0, "oxygen"), (1, 0, "water"),
            (3, 1, "medium"), (2, 1, "medium"), (4, 0, "medium"), (5, 1, "medium"), (2, 0, "hard"));

        // Harry breaking oxygen only stirs Tom, and Harry keeps control. Breaking water as well
        // wakes Tom fully and hands control to him.
        Assert.Contains("Tom tom stirred", player.Run("click 0 0"));
        Assert.Equal("harry", player.main.currentCharacter);
        Assert.Contains("Harry harry idle | Tom tom up", player.Run("click 1 0"));
        Assert.Equal("tom", player.main.currentCharacter);

        // Tom's click on sandstone at (3,1) also clears the sandstone at (2,1) and at (4,0), the
        // diagonal one. The sandstone at (5,1), two cells away, stays, and so does the granite.
        Assert.Contains("Tom tom swing", player.Run("click 3 1"));
        Assert.Null(player.grid.GetBlock(3, 1));
        Assert.Null(player.grid.GetBlock(2, 1));
        Assert.Null(player.grid.GetBlock(4, 0));
        Assert.Equal("medium", Type(player, 5, 1));
        Assert.Equal("hard", Type(player, 2, 0));
        Assert.Equal(15f, player.main.tomWater);

        // With Tom's air set low to 15, 8.1 s (486 frames) is enough for control to go back to
        // Harry and for Tom to lie down again.
        player.main.tomO2 = 15f;
        player.Run("wait 8.1");
        Assert.Equal("harry", player.main.currentCharacter);
        Assert.Contains("Tom tom lying", player.Describe());
    }

    [Fact]
    public void Levels_TargetLoadsTheNextLevelAndLevelSixShowsTheSurface()
    {
        Player player = StartLevel((0, 0, "soft"), (1, 0, "soft"));
        // 59 cleared plus this click reaches the level's target. The next level loads with a
        // paused clock and 7 s on the timer.
        player.main.totalDestroyedThisLevel = 59;

        string screen = player.Run("click 0 0");

        Assert.Contains("Panel: The Suffocating Pockets [Continue]", screen);
        Assert.Contains("Level: The Suffocating Pockets", screen);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(7f, player.timer.timeLeft);

        player.Run("continue");
        // At level 6 with 549 cleared, one more break shows the surface panel. It has no Continue
        // button, and the game stays paused.
        player.main.currentLevel = 6;
        player.main.totalDestroyedThisLevel = 549;
        player.grid.SpawnBlock(0, 5, "soft");
        player.Run("click 0 5");

        Assert.Contains("Panel: BROKEN THROUGH TO THE SURFACE! ", player.Describe());
        Assert.DoesNotContain("[Continue]", player.Describe());
        Assert.Equal("No Continue button shows.\n", player.Run("continue"));
        Assert.Equal(0f, Time.timeScale);
    }

    [Theory]
    [InlineData(0f, 30f, 30f, false)]
    [InlineData(100f, 0f, 0f, true)]
    public void GameOver_FreezesWhenHarryIsSpentAndTomCannotHelp(float harryWater, float tomO2, float tomWater, bool frozen)
    {
        Player player = StartLevel();
        player.main.harryO2 = 5f;
        player.main.harryWater = harryWater;
        player.main.tomO2 = tomO2;
        player.main.tomWater = tomWater;

        player.Run("wait 8.1");

        Assert.Equal(frozen ? 0f : 1f, Time.timeScale);
    }

    [Fact]
    public void BarsAndShake_BarsFollowResourcesAndTheCameraComesBackToRest()
    {
        Player player = StartLevel((0, 0, "soft"));
        Vector3 rest = Camera.main.transform.position;

        player.Run("click 0 0");
        // 0.05 s is 3 frames, while the shake after a break is still under way.
        player.Run("wait 0.05");

        Assert.NotEqual(rest, Camera.main.transform.position);
        Assert.Contains("Bars: Harry air 100 water 95 | Tom air 0 water 0", player.Describe());
        // With the time scale at 0, 3 s of frames still bring the camera back to rest, so the
        // return does not depend on scaled time.
        Time.timeScale = 0f;
        player.Run("wait 3");
        Assert.Equal(rest, Camera.main.transform.position);
    }

    [Fact]
    public void Screen_BarsFollowTheWindowAndClicksLandOnTheirCell()
    {
        Player player = StartLevel((0, 0, "soft"), (5, 15, "soft"));
        // The first frame leaves the screen at 720x1280, not the 1920x1080 that Engine.Reset set,
        // with the camera using the full view.
        Assert.Contains("Screen: 720x1280 | camera rect x 0.000 y 0.000 w 1.000 h 1.000", player.Describe());

        // The view keeps a 9:16 shape. At 1920x1080 its width is 1080 × 0.5625 = 607.5 px, which
        // is 0.316 of the screen, and x = (1 − 0.316) / 2 = 0.342. At 1080x2400 its height is 1080
        // / 0.5625 = 1920 px, which is 0.8 of the screen, and y = 0.1. Clicks made in either
        // window still land on their cell.
        Assert.Contains("camera rect x 0.342 y 0.000 w 0.316 h 1.000", player.Run("screen 1920 1080"));
        player.Run("click 0 0");
        Assert.Contains("camera rect x 0.000 y 0.100 w 1.000 h 0.800", player.Run("screen 1080 2400"));
        player.Run("click 5 15");

        Assert.Null(player.grid.GetBlock(0, 0));
        Assert.Null(player.grid.GetBlock(5, 15));
    }

    [Theory]
    [InlineData("soft", "harry", 1)]
    [InlineData("medium", "harry", 2)]
    [InlineData("hard", "tom", 1)]
    public void Durability_HitsNeededPerMiner(string type, string miner, int hits)
    {
        Player player = StartLevel((0, 0, type));
        RockBlock block = player.grid.GetBlock(0, 0).GetComponent<RockBlock>();
        // The first call counts as hit 1. Each false result adds one more hit until TakeDamage
        // reports that the block broke.
        int taken = 1;

        while (!block.TakeDamage(miner, player.grid)) taken++;

        Assert.Equal(hits, taken);
    }

    [Fact]
    public void TomStages_OneResourceOnlyStirsHimAndPickupsCapAtAHundred()
    {
        Player player = StartLevel();

        // Four oxygen pickups cap Tom's air at 100. Air alone only brings him to stage 1, and
        // water then hands control to him.
        for (int i = 0; i < 4; i++) player.main.AddResourceToTom("o2");

        Assert.Equal(100f, player.main.tomO2);
        Assert.Equal(1, player.main.tomEvolutionStage);
        Assert.Equal("harry", player.main.currentCharacter);
        player.main.AddResourceToTom("water");
        Assert.Equal("tom", player.main.currentCharacter);
    }

    [Fact]
    public void Chain_ShaleReachesTwoCellsAndClearsOnlyShale()
    {
        // The shale at (0,0) and (4,4) is two cells away on the diagonal and gets cleared. The
        // shale at (5,2) is three cells away and stays, as do the sandstone and the granite. Tom
        // scores one point for each of the three shale blocks.
        Player player = StartLevel((2, 2, "soft"), (0, 0, "soft"), (4, 4, "soft"), (5, 2, "soft"),
            (1, 2, "medium"), (3, 3, "hard"));
        player.main.currentCharacter = "tom";

        player.Run("click 2 2");

        Assert.Null(player.grid.GetBlock(0, 0));
        Assert.Null(player.grid.GetBlock(4, 4));
        Assert.Equal("soft", Type(player, 5, 2));
        Assert.Equal("medium", Type(player, 1, 2));
        Assert.Equal("hard", Type(player, 3, 3));
        Assert.Equal(3, player.main.tomScore);
    }
}
