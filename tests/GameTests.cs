/*
 * Plays the example scene through SceneHost.Run on a StringReader, capturing everything printed to
 * Console and every GameEvent posted through EventDispatcher<int>, then asserts on that text, on
 * transforms and on the event list. Objects are looked up by name in SceneHost.objects. Parallel
 * runs are off because the scene, Console output and the dispatcher are static and shared by all
 * tests. Going by the arithmetic of these tests, a leading number repeats a line for that many
 * frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job run on the example's scene, from the same input lines the program reads, or by the
/// calls that the game's fireballs, blocks and platforms make.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Joins player 1, keeps Jump_1 held for the 60 frames that starting needs, then waits 60
    /// frames, past the 50-frame intro, so later lines find the player free to move.
    /// </summary>
    const string Playing = "Jump_1\n60 Jump_1\n60\n";

    /// <summary>
    /// xUnit makes a new instance per test, so both start empty, and the receiver below adds to
    /// this instance's list.
    /// </summary>
    StringWriter output = new StringWriter();
    List<GameEvent> events = new List<GameEvent>();

    /// <summary>
    /// Builds the scene, which destroys the last test's one, and records what it prints and posts.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(output);
        ExampleScene.Build();
        EventDispatcher<int>.AddReceiver((data, context) => events.Add(context));
    }

    /// <summary>
    /// Returns everything printed since the constructor, not only this run's output, so a second
    /// Run in a test also sees the first one's text.
    /// </summary>
    string Run(string lines)
    {
        SceneHost.Run(new StringReader(lines));
        return output.ToString();
    }

    static T Find<T>(string name) where T : Component
    {
        foreach (GameObject gameObject in SceneHost.objects)
        {
            if (gameObject.name == name)
            {
                return gameObject.GetComponent<T>();
            }
        }
        return null;
    }

    static Transform Block1 { get { return Find<Transform>("Block1"); } }
    /// <summary>
    /// The loaded copy carries the "(Clone)" suffix, not the registered name.
    /// </summary>
    static Transform Player1 { get { return Find<Transform>("Player1(Clone)"); } }

    [Fact]
    public void StartPlaysCalmMusicAndAJumpJoinsOnce()
    {
        // The empty line is a frame with nothing held, so the second Jump_2 counts as a new press,
        // yet it must not add player 2 again.
        string printed = Run("Jump_2\n\nJump_2\n");
        Assert.StartsWith("play calm", printed);
        Assert.Contains("Player2 model", printed);
        Assert.DoesNotContain("Player1 model", printed);
        Assert.Single(events, GameEvent.PlayerAdded);
    }

    [Fact]
    public void SpaceWithNobodyJoinedAddsPlayerOne()
    {
        Assert.Contains("Player1 model", Run("Space\n"));
    }

    [Fact]
    public void HoldingJumpTogetherStartsAndAReleaseResetsTheHold()
    {
        // The lone Jump_1 frame breaks the hold after 40 frames, so 40 more fall short; 20 added
        // to the last 40 reach 60.
        Run("60\nJump_1\nJump_2\n40 Jump_1 Jump_2\nJump_1\n40 Jump_1 Jump_2\n");
        Assert.DoesNotContain(GameEvent.Start, events);
        Run("20 Jump_1 Jump_2\n");
        Assert.Contains(GameEvent.Start, events);
    }

    [Fact]
    public void SpaceWithSomeoneJoinedStartsAtOnce()
    {
        Run("Jump_1\nSpace\n");
        Assert.Contains(GameEvent.Start, events);
    }

    [Fact]
    public void ChaosTurnsTheMusicAndBackgroundAndSetsPlayersGoing()
    {
        Run("\n");
        ExampleScene.Build();
        string printed = Run("Jump_1\nSpace\n45 Horizontal_1=-1\n");
        Assert.DoesNotContain(GameEvent.StartChaos, events);
        // After 2 + 45 = 47 frames, short of the 50-frame intro, holding left has not moved the
        // player.
        Assert.Equal(-6.0f, Player1.position.x);
        printed = Run("10\n10 Horizontal_1=-1\n");
        Assert.Contains("stop calm\nplay panic\nBackground plays Intro-ShitsReal", printed);
        Assert.Equal(2, printed.Split("stop calm").Length);
        Assert.Equal(2, printed.Split("Intro-ShitsReal").Length);
        // Ten frames left at speed 4: 10 × 4 × 0.02 = 0.8, so x goes from -6 to -6.8. A split into
        // two pieces means exactly one occurrence.
        Assert.Equal(-6.8f, Player1.position.x, 3);
    }

    [Fact]
    public void MovingTurnsTheModelAndStandingKeepsTheFacing()
    {
        string printed = Run(Playing + "10 Horizontal_1=-1\n5\n");
        Assert.Equal(-6.8f, Player1.position.x, 3);
        Assert.Contains("IsMoving=True", printed);
        Assert.Contains("IsMoving=False", printed);
        Assert.Equal(-1.0f, Find<Transform>("Player1 model").localScale.x);
        Player1.rigidbody2D.velocity = new Vector2(0.0f, 30.0f);
        Run("\n");
        Assert.True(Player1.rigidbody2D.velocity.y <= 15.0f);
    }

    [Fact]
    public void JumpOnlyFromTheGroundAndAgainOnLandingWhileHeld()
    {
        string printed = Run(Playing + "Jump_1\n10\n10 Jump_1\n50\n");
        Assert.Contains("IsFalling=True\nPlayer1(Clone) Jump!\nsound jump", printed);
        Assert.Contains("IsFalling=False", printed);
        Assert.Equal(2, printed.Split("Jump!").Length);
        Assert.Equal(4, Run("70 Jump_1\n").Split("Jump!").Length);
    }

    [Fact]
    public void NoJumpInMidAirAfterTouchingAWallOrWalkingOffALedge()
    {
        Assert.Equal(2, Run(Playing + "10 Jump_1 Horizontal_1=1\n").Split("Jump!").Length);
        ExampleScene.Build();
        // Drops the first scene's "Jump!" so the check below sees only the rebuilt scene's run.
        output.GetStringBuilder().Clear();
        // Sixty frames left move 60 × 0.08 = 4.8, from -6 to -10.8, past the ground's edge at -10,
        // so the jump has no ground under it.
        Assert.DoesNotContain("Jump!", Run(Playing + "60 Horizontal_1=-1\nJump_1\n"));
    }

    [Fact]
    public void GrabSnapsTheBlockAndCarriesItAndRotateTurnsIt()
    {
        Run(Playing + "Grab_1\nRotate_1\n\nRotate_1\n10 Horizontal_1=1\n");
        Assert.Equal(Player1, Block1.parent);
        Assert.Equal(270.0f, Block1.eulerAngles.z);
        Assert.Equal(Player1.position.x, Block1.position.x);
    }

    [Fact]
    public void GrabReachesLowerOnlyInReach()
    {
        // Player 1 first walks 0.8 left to -6.8, 2.2 from Block1 at -4.6, before trying to grab.
        Run("Jump_1 Jump_2\n60 Jump_1 Jump_2\n60\nGrab_2\n10 Horizontal_1=-1\nGrab_1\n");
        Assert.Equal(Find<Transform>("Player2(Clone)"), Find<Transform>("Block2").parent);
        Assert.Null(Block1.parent);
    }

    [Fact]
    public void ThrowSendsTheBlockForwardAndItCanBeGrabbedAgain()
    {
        string printed = Run(Playing + "Grab_1\n\nGrab_1\n");
        Assert.Contains("HasBlock=False\nsound throw", printed);
        Assert.True(Block1.rigidbody2D.velocity.x > 0.0f);
        Run("60\n60 Horizontal_1=1\nGrab_1\n");
        Assert.Equal(Player1, Block1.parent);
    }

    [Fact]
    public void ThrowFacingLeftIsMirrored()
    {
        Run(Playing + "Grab_1\n Horizontal_1=-1\nGrab_1\n");
        Assert.True(Block1.rigidbody2D.velocity.x < 0.0f);
    }

    [Fact]
    public void FireballDropsABlockThenKillsAndTheLastLossEndsTheGame()
    {
        Run(Playing + "Grab_1\n");
        PlayerControls player = Player1.GetComponent<PlayerControls>();
        player.FireballHit();
        Assert.Null(Block1.parent);
        Assert.True(Player1.gameObject.activeInHierarchy);
        player.FireballHit();
        Assert.EndsWith("sound death\nPlayer lost: 0\n", output.ToString());
        Assert.False(Player1.gameObject.activeInHierarchy);
        Assert.EndsWith("quit\n", Run("\nJump_1\n"));
        Assert.Contains(GameEvent.GameOver, events);
    }

    [Fact]
    public void EscapeQuitsAtOnce()
    {
        Assert.Equal("play calm\nquit\n", Run("Escape\nJump_1\n"));
    }

    [Fact]
    public void ScoreShowsTheClearedPlatformsOnceAfterAReload()
    {
        ExampleScene.Build();
        EventDispatcher<int>.Post(7, GameEvent.Score);
        // Exact equality also shows that neither Build printed anything.
        Assert.Equal("SCORE\nScore text: YOU CLEARED 7 PLATFORMS\n", output.ToString());
    }

    [Fact]
    public void SoundEffectsPlayOnTheEffectsSource()
    {
        SoundManager sound = Find<SoundManager>("SoundManager");
        sound.PlayJump();
        sound.PlayThrow();
        sound.PlayDeath();
        sound.PlayImpact();
        sound.PlayFireball();
        Assert.Equal("sound jump\nsound throw\nsound death\nsound impact\nsound fireball\n", output.ToString());
    }

    [Fact]
    public void APostReachesEveryReceiverOfItsTypeOnly()
    {
        List<string> heard = new List<string>();
        EventDispatcher<string>.AddReceiver((data, context) => heard.Add("a " + data));
        EventDispatcher<string>.AddReceiver((data, context) => heard.Add("b " + data));
        EventDispatcher<long>.AddReceiver((data, context) => heard.Add("long"));
        EventDispatcher<string>.Post("x", GameEvent.Score);
        // The ordered array shows both string receivers ran in the order they were added, while
        // the long receiver and the constructor's int receiver heard nothing.
        Assert.Equal(new string[] { "a x", "b x" }, heard);
    }
}
