/*
 * Builds the example scene in code and then plays it from typed lines: a ground platform, a sound
 * manager with music and effect clips, a player manager whose four players are registered by name
 * and built only when loaded, three blocks, a background, score text and a chaos timer. Main runs
 * Build before handing standard input to SceneHost.Run, so every object exists before the first
 * frame is read; the tests call Build themselves and feed their own lines.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scene in code, as Unity would load it, then plays it from typed input.
/// Layers: 8 platforms, 9 grabbable blocks, 10 held blocks.
/// </summary>
public static class ExampleScene
{
    public static void Main()
    {
        Build();
        SceneHost.Run(Console.In);
    }

    public static void Build()
    {
        // Runs before any object is made; the tests call Build again between runs to start over
        // from a new scene.
        SceneHost.Load();

        GameObject ground = new GameObject("Ground");
        ground.layer = 8;
        // Centred 0.5 below zero with height 1, so the top surface is at y 0, where Block stands
        // its blocks; the width of 20 spans x -10 to 10.
        ground.transform.position = new Vector3(0.0f, -0.5f, 0.0f);
        ground.AddComponent<Collider2D>().size = new Vector2(20.0f, 1.0f);
        ground.AddComponent<SpriteRenderer>();

        GameObject sound = new GameObject("SoundManager");
        SoundManager soundManager = sound.AddComponent<SoundManager>();
        // Only the two music sources get a clip here; soundSource gets none, and going by the test
        // output it plays the five effect clips set below.
        soundManager.calmSource = sound.AddComponent<AudioSource>();
        soundManager.calmSource.clip = new AudioClip("calm");
        soundManager.soundSource = sound.AddComponent<AudioSource>();
        soundManager.panicSource = sound.AddComponent<AudioSource>();
        soundManager.panicSource.clip = new AudioClip("panic");
        soundManager.throwSound = new AudioClip("throw");
        soundManager.jumpSound = new AudioClip("jump");
        soundManager.deathSound = new AudioClip("death");
        soundManager.impactSound = new AudioClip("impact");
        soundManager.fireballLaunchSound = new AudioClip("fireball");

        PlayerManager playerManager = new GameObject("PlayerManager").AddComponent<PlayerManager>();
        playerManager.soundManager = soundManager;
        playerManager.playerPaths = new string[] { "Player1", "Player2", "Player3", "Player4" };
        playerManager.spawnPoints = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            // Declared inside the loop so each lambda keeps its own name; a lambda reading i would
            // see 4 after the loop and build "Player5".
            string name = "Player" + (i + 1);
            // Gives x = -6, -2, 2, 6, all over the ground.
            playerManager.spawnPoints[i] = new Vector3(-6.0f + 4.0f * i, 1.0f, 0.0f);
            Resources.Register(name, () => BuildPlayer(name));
        }

        // Block1 stands in reach of player 1; the low Block2 is only reached by player 2's lower
        // grab; Block3 is out of everyone's reach.
        Block("Block1", -4.6f, 1.0f, 80.0f);
        Block("Block2", -0.6f, 0.5f, 0.0f);
        Block("Block3", 4.0f, 1.0f, 0.0f);

        GameObject background = new GameObject("Background");
        background.AddComponent<Animator>();
        background.AddComponent<SwapBackground>();

        GameObject score = new GameObject("Score");
        score.AddComponent<Text>();
        score.AddComponent<Score>();

        // With Time's 0.02 s frame, one second of intro is 50 frames.
        new GameObject("ChaosTimer").AddComponent<ChaosTimer>().introTime = 1.0f;
    }

    /// <summary>
    /// The prefab of a player: a root that moves and collides, and a model child that is drawn and
    /// mirrored.
    /// </summary>
    static GameObject BuildPlayer(string name)
    {
        GameObject player = new GameObject(name);
        player.AddComponent<Animator>();
        player.AddComponent<Collider2D>();
        player.AddComponent<Rigidbody2D>();
        PlayerControls controls = player.AddComponent<PlayerControls>();
        controls.platformLayer = 8;
        controls.grabbableLayer = 9;
        controls.ignoreBlockLayer = 10;
        controls.horizontalSpeed = 4.0f;
        controls.jumpSpeed = 6.0f;
        controls.throwForce = new Vector2(6.0f, 3.0f);
        controls.grabOffset = new Vector3(0.5f, 0.3f, 0.0f);
        controls.pieceOffset = new Vector3(0.0f, 1.1f, 0.0f);
        controls.grabReach = 0.7f;

        GameObject model = new GameObject(name + " model");
        model.AddComponent<SpriteRenderer>();
        // Parented to the root so it follows its movement; facing is mirrored on this model's
        // localScale, which the tests read as -1 after walking left.
        model.transform.parent = player.transform;
        controls.model = model.transform;
        return player;
    }

    /// <summary>
    /// Places a square block standing on the ground: its centre sits half a side above y 0, so a
    /// side of 0.5 puts it at y 0.25.
    /// </summary>
    static void Block(string name, float x, float size, float rotation)
    {
        GameObject block = new GameObject(name);
        block.layer = 9;
        block.transform.position = new Vector3(x, size / 2.0f, 0.0f);
        block.transform.eulerAngles = new Vector3(0.0f, 0.0f, rotation);
        block.AddComponent<Collider2D>().size = new Vector2(size, size);
        block.AddComponent<Rigidbody2D>();
        block.AddComponent<SpriteRenderer>();
    }
}
