// A stand-in for the Unity engine, not the engine itself: the UI text that the score shows.
using System;

namespace UnityEngine.UI;

/// <summary>
/// Prints the text it is given.
/// </summary>
public class Text : Component
{
    public string text
    {
        set { Console.WriteLine(gameObject.name + " text: " + value); }
    }
}
