/*
 * Event kinds, and the listener type receiving a payload with its kind.
 */
using UnityEngine;

public enum GameEvent
{
    PlayerLost = 0,
    PlayerAdded = 1,
    ShootFireball = 2,
    Start = 3,
    GameOver = 4,
    StartChaos = 5,
	Score = 6
}

public delegate void EventListener<T>(T data, GameEvent context);
