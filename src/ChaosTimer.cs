using UnityEngine;

/// <summary>
/// Posts StartChaos introTime seconds after the players start the game.
/// </summary>
public class ChaosTimer : MonoBehaviour
{
    public float introTime;

    void Start()
    {
        EventDispatcher<int>.AddReceiver(IntegerListener);
    }

    void OnDestroy()
    {
        EventDispatcher<int>.RemoveReceiver(IntegerListener);
    }

    void IntegerListener(int data, GameEvent context)
    {
        if (context == GameEvent.Start)
        {
            Invoke("StartChaos", introTime);
        }
    }

    void StartChaos()
    {
        EventDispatcher<int>.Post(0, GameEvent.StartChaos);
    }
}
