// A stand-in for the Unity engine, not the engine itself: objects, components and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Base of everything the engine names.
/// </summary>
public class Object
{
    public string name;

    /// <summary>
    /// A fresh copy of a prefab from Resources.Load, named "&lt;prefab name&gt;(Clone)".
    /// </summary>
    public static Object Instantiate(Object original)
    {
        GameObject copy = ((Prefab)original).build();
        copy.name = original.name + "(Clone)";
        return copy;
    }
}

/// <summary>
/// A prefab: the start says how it is built, Instantiate builds it.
/// </summary>
public class Prefab : Object
{
    public Func<GameObject> build;
}

/// <summary>
/// An object of the world with its components; the first of them is its Transform.
/// </summary>
public class GameObject : Object
{
    public int layer;
    public Transform transform;
    internal bool active = true;
    internal List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        components.Add(transform);
        SceneHost.objects.Add(this);
    }

    public bool activeInHierarchy
    {
        get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value)
    {
        active = value;
    }

    /// <summary>
    /// Adds the component; its Awake runs at once while the object is active.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T();
        component.gameObject = this;
        components.Add(component);
        component.Call("Awake");
        return component;
    }

    public T GetComponent<T>() where T : Component
    {
        foreach (Component component in components)
        {
            if (component is T found)
            {
                return found;
            }
        }
        return null;
    }
}

/// <summary>
/// A part of a GameObject.
/// </summary>
public class Component : Object
{
    public GameObject gameObject;

    public Transform transform { get { return gameObject.transform; } }
    public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
    public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

    public T GetComponent<T>() where T : Component
    {
        return gameObject.GetComponent<T>();
    }

    /// <summary>
    /// Calls the named method while the object is active, private ones included.
    /// </summary>
    internal void Call(string method, params object[] args)
    {
        MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (info != null && gameObject.activeInHierarchy)
        {
            info.Invoke(this, info.GetParameters().Length == 0 ? null : args);
        }
    }
}

/// <summary>
/// Position, rotation and scale; parents are neither rotated nor scaled here.
/// </summary>
public class Transform : Component
{
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;
    public Vector3 eulerAngles;
    private Transform parentRef;

    public Vector3 localEulerAngles { get { return eulerAngles; } }

    public Vector3 position
    {
        get { return parentRef == null ? localPosition : parentRef.position + localPosition; }
        set { localPosition = parentRef == null ? value : value - parentRef.position; }
    }

    /// <summary>
    /// Setting the parent keeps the world position.
    /// </summary>
    public Transform parent
    {
        get { return parentRef; }
        set
        {
            Vector3 world = position;
            parentRef = value;
            position = world;
        }
    }
}

/// <summary>
/// A script: Start, FixedUpdate, Update and the collision calls are found by name.
/// </summary>
public class MonoBehaviour : Component
{
    internal bool started;
    private List<IEnumerator> routines = new List<IEnumerator>();
    private List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

    /// <summary>
    /// Runs the routine to its first yield at once, then one step a frame after Update.
    /// </summary>
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            routines.Add(routine);
        }
    }

    /// <summary>
    /// Calls the named method once the time has passed.
    /// </summary>
    public void Invoke(string method, float seconds)
    {
        invokes.Add(new KeyValuePair<string, float>(method, SceneHost.time + seconds));
    }

    /// <summary>
    /// Steps each coroutine once, then calls the Invokes that are due.
    /// </summary>
    internal void Tick()
    {
        foreach (IEnumerator routine in routines.ToArray())
        {
            if (gameObject.activeInHierarchy && !routine.MoveNext())
            {
                routines.Remove(routine);
            }
        }
        foreach (KeyValuePair<string, float> pending in invokes.ToArray())
        {
            if (pending.Value <= SceneHost.time + 0.001f)
            {
                invokes.Remove(pending);
                Call(pending.Key);
            }
        }
    }
}
