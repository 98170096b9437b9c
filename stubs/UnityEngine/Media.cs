// A stand-in for the Unity engine, not the engine itself: what a player would see and hear.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Prints the parameters it is given and the states it is told to play.
/// </summary>
public class Animator : Component
{
    private Dictionary<string, bool> bools = new Dictionary<string, bool>();

    public void SetBool(string name, bool value)
    {
        bool old;
        bools.TryGetValue(name, out old);
        if (old != value)
        {
            Console.WriteLine(gameObject.name + " " + name + "=" + value);
        }
        bools[name] = value;
    }

    public void SetTrigger(string name)
    {
        Console.WriteLine(gameObject.name + " " + name + "!");
    }

    public void Play(string state)
    {
        Console.WriteLine(gameObject.name + " plays " + state);
    }
}

/// <summary>
/// A named blank placeholder: no audio data.
/// </summary>
public class AudioClip : Object
{
    public AudioClip(string name)
    {
        this.name = name;
    }
}

/// <summary>
/// Prints the clips it plays and stops.
/// </summary>
public class AudioSource : Component
{
    public AudioClip clip;

    public void Play()
    {
        Console.WriteLine("play " + clip.name);
    }

    public void Stop()
    {
        Console.WriteLine("stop " + clip.name);
    }

    public void PlayOneShot(AudioClip sound)
    {
        Console.WriteLine("sound " + sound.name);
    }
}

/// <summary>
/// A blank placeholder, no art: the objects that hold one are what the scene print shows.
/// </summary>
public class SpriteRenderer : Component
{
}

/// <summary>
/// The prefabs that the start registered, by path.
/// </summary>
public static class Resources
{
    internal static Dictionary<string, Prefab> prefabs = new Dictionary<string, Prefab>();

    public static void Register(string path, Func<GameObject> build)
    {
        prefabs[path] = new Prefab { name = path, build = build };
    }

    public static Object Load(string path)
    {
        return prefabs[path];
    }
}

public static class Application
{
    /// <summary>
    /// Prints "quit" and ends the run.
    /// </summary>
    public static void Quit()
    {
        Console.WriteLine("quit");
        SceneHost.quit = true;
    }
}

public static class Debug
{
    public static void Log(object message)
    {
        Console.WriteLine(message);
    }
}
