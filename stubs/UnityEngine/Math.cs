// A stand-in for the Unity engine, not the engine itself: vectors, time and typed input.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 zero { get { return new Vector2(0.0f, 0.0f); } }

    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.x * f, a.y * f); }
    public static Vector2 operator /(Vector2 a, float f) { return new Vector2(a.x / f, a.y / f); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0.0f); }
    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero { get { return new Vector3(0.0f, 0.0f, 0.0f); } }
    public static Vector3 one { get { return new Vector3(1.0f, 1.0f, 1.0f); } }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    /// <summary>
    /// Compares exactly; Unity's Vector3 == also counts vectors that differ by less than about 1e-5
    /// as equal.
    /// </summary>
    public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
    public override bool Equals(object other) { return other is Vector3 v && this == v; }
    public override int GetHashCode() { return HashCode.Combine(x, y, z); }
}

public static class Mathf
{
    public static float Round(float f)
    {
        return (float)Math.Round(f);
    }
}

/// <summary>
/// One frame and one physics step each last 0.02 s.
/// </summary>
public static class Time
{
    /// <summary>
    /// Fixed at 0.02 s every frame; in Unity deltaTime is the measured length of the last frame.
    /// </summary>
    public static float deltaTime { get { return 0.02f; } }
    public static float fixedDeltaTime { get { return 0.02f; } }
}

public enum KeyCode
{
    Space,
    Escape
}

/// <summary>
/// The buttons and axes held in this frame, as the host read them from a typed line.
/// </summary>
public static class Input
{
    internal static HashSet<string> held = new HashSet<string>();
    internal static HashSet<string> heldBefore = new HashSet<string>();
    internal static Dictionary<string, float> axes = new Dictionary<string, float>();

    public static float GetAxis(string name)
    {
        float value;
        // An axis never set reads 0 here; Unity throws for an axis not set up in its input
        // settings.
        return axes.TryGetValue(name, out value) ? value : 0.0f;
    }

    public static bool GetButton(string name)
    {
        return held.Contains(name);
    }

    public static bool GetButtonDown(string name)
    {
        return held.Contains(name) && !heldBefore.Contains(name);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return GetButtonDown(key.ToString());
    }
}
