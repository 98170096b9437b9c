using UnityEngine;

/// <summary>
/// Static event bus, one per data type T: a post reaches every receiver added for that T, in the
/// order added.
/// </summary>
public static class EventDispatcher<T>
{
    private static EventListener<T> receivers;

    public static void AddReceiver(EventListener<T> receiver)
    {
        receivers += receiver;
    }

    /// <summary>
    /// Called when the receiver's object is destroyed, so a dead receiver gets no more posts.
    /// </summary>
    public static void RemoveReceiver(EventListener<T> receiver)
    {
        receivers -= receiver;
    }

    public static void Post(T data, GameEvent context)
    {
        if (receivers != null)
        {
            receivers(data, context);
        }
    }
}
