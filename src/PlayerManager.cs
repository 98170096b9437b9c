/*
 * Spawns four inactive players from prefab resources and runs a lobby coroutine until the game
 * starts. In the lobby, pressing Jump_n adds player n to the active list and activates it; once
 * every active player holds jump for over one second, or Space is pressed, Start is posted. Active
 * players begin playing on StartChaos. During play, PlayerLost events move players to the inactive
 * list, and when none remain GameOver is posted; after that any player's jump button, or Escape at
 * any time, quits the application.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerManager : MonoBehaviour 
{
    private const int MAX_PLAYERS = 4;
    private const float HOLD_DOWN_TIME = 1.0f;

    public SoundManager soundManager;

    public string[] playerPaths;
    public Vector3[] spawnPoints;

    private List<PlayerControls> players;
    private List<PlayerControls> activePlayers;
    private List<PlayerControls> inActivePlayers;

    private bool started = false;
    private float startHoldDownTime = 0.0f;
    private bool gameover = false;

    // Use this for initialization
    void Start () 
    {
        players = PopulateList<PlayerControls>(playerPaths, MAX_PLAYERS);
        activePlayers = new List<PlayerControls>();
        inActivePlayers = new List<PlayerControls>();

        for (int i = 0; i < players.Count; i++)
        {
            // Player numbers are 1-based to match the Jump_1 to Jump_4 input names; spawnPoints
            // needs an entry for each of the four players.
            players[i].SetupPlayer(i+1, spawnPoints[i], soundManager);
        }

        EventDispatcher<PlayerControls>.AddReceiver(PlayerListener);
        EventDispatcher<int>.AddReceiver(IntegerListener);

        StartCoroutine(Lobby());
    }

    void OnDestroy()
    {
        EventDispatcher<PlayerControls>.RemoveReceiver(PlayerListener);
        EventDispatcher<int>.RemoveReceiver(IntegerListener);
    }

    void IntegerListener(int data, GameEvent context)
    {
        if(context == GameEvent.StartChaos)
        {
            for (int i = 0; i < activePlayers.Count; i++) 
            {
                activePlayers[i].StartPlaying();
            }
        }

    }

    void CheckStart()
    {
        if (activePlayers.Count > 0)
        {
            int downCount = 0;

            for (int i = 0; i < activePlayers.Count; i++) 
            {
                if (Input.GetButton(activePlayers[i].jumpMapping))
                {
                    downCount++;
                }
            }

            // The hold timer grows only while every active player holds jump and restarts on any
            // release; at 60 frames per second the one-second threshold is passed on the 61st
            // frame.
            if (downCount == activePlayers.Count)
            {
                startHoldDownTime += Time.deltaTime;
            }
            else
            {
                startHoldDownTime = 0.0f;
            }

            if (startHoldDownTime > HOLD_DOWN_TIME)
            {
                started = true;
                EventDispatcher<int>.Post(0, GameEvent.Start);
            }
        }
    }


    IEnumerator Lobby()
    {
        while (!started)
        {
            CheckPlayers();

            CheckStart();

            // CheckDebugStart runs before CheckDebug, so with nobody joined a Space press only
            // adds player 1 and a second press starts.
            CheckDebugStart();
            CheckDebug();

            yield return null;
        }
    }

    void CheckDebugStart()
    {
        if (activePlayers.Count > 0)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                started = true;
                EventDispatcher<int>.Post(0, GameEvent.Start);
            }
        }
    }

    void CheckGameOver()
    {
        if(activePlayers.Count == 0)
        {
            // started is cleared so GameOver is posted once; Update then switches to
            // CheckGameoverRestart.
            EventDispatcher<int>.Post(0, GameEvent.GameOver);
            started = false;
            gameover = true;
        }
    }

    /// <summary>
    /// After game over, pressing any of the four jump buttons quits the application.
    /// </summary>
    void CheckGameoverRestart()
    {
        if (gameover)
        {
            for (int i = 0; i < MAX_PLAYERS; i++)
            {
                if(Input.GetButtonDown("Jump_" + (i+1)))
                {
                    Application.Quit();
                }
            }
        }
    }

    void CheckDebug()
    {
        if (activePlayers.Count == 0)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                activePlayers.Add(players[0]);
                players[0].gameObject.SetActive(true);

                EventDispatcher<PlayerControls>.Post(players[0], GameEvent.PlayerAdded);
                EventDispatcher<int>.Post(0, GameEvent.PlayerAdded);
            }

        }
    }

    void CheckPlayers()
    {
        for (int i = 0; i < MAX_PLAYERS; i++)
        {
            // PlayerIn keeps a second press from adding the same player twice; the posted int is
            // the 0-based player index.
            if (Input.GetButtonDown("Jump_" + (i + 1)) &&
                !PlayerIn(players[i]))
            {
                activePlayers.Add(players[i]);
                players[i].gameObject.SetActive(true);

                EventDispatcher<PlayerControls>.Post(players[i], GameEvent.PlayerAdded);
                EventDispatcher<int>.Post(i, GameEvent.PlayerAdded);
            }
        }
    }

    bool PlayerIn(PlayerControls player)
    {
        if (activePlayers.Count > 0)
        {
            for (int i = 0; i < activePlayers.Count; i++) 
            {
                if (activePlayers[i].Equals(player))
                {
                    return true;
                }
            }
        }

        return false;
    }

    // Update is called once per frame
    void Update () 
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        if(started)
        {
            CheckGameOver();
        }
        else
        {
            CheckGameoverRestart();
        }
    }

    void PlayerListener(PlayerControls data, GameEvent context)
    {
        if(context == GameEvent.PlayerLost)
        {
            // Lost players are kept in inActivePlayers; only activePlayers counts toward game
            // over.
            activePlayers.Remove(data);

            inActivePlayers.Add(data);

            Debug.Log("Player lost: " + activePlayers.Count);
        }
    }

    List<T> PopulateList<T>(string[] paths, int count) where T : MonoBehaviour
    {
        List<T> aList = new List<T>();

        int currentPath = 0;

        for (int i = 0; i < count; i++)
        {
            // Paths are cycled: with two paths and four players they go 0, 1, 0, 1; paths must be
            // nonempty and each resource a GameObject carrying T.
            GameObject playerObj = Instantiate(Resources.Load(paths[currentPath])) as GameObject;
            
            aList.Add(playerObj.GetComponent<T>());
            
            // Kept inactive until the player joins in the lobby.
            playerObj.SetActive(false);

            currentPath++;
            if (currentPath >= paths.Length)
                currentPath = 0;
        }

        return aList;

    }

}
