// A stand-in for the Unity engine, not the engine itself: the world and its frame loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine;

/// <summary>
/// The world and its frame loop: Start, FixedUpdate, the physics step, Update, coroutine steps
/// and due Invokes.
/// </summary>
public static class SceneHost
{
    internal static List<GameObject> objects = new List<GameObject>();
    internal static float time;
    internal static bool quit;
    private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

    /// <summary>
    /// Destroys the old world and starts from an empty one, so that a scene can be built again in
    /// the same process.
    /// </summary>
    public static void Load()
    {
        Send("OnDestroy");
        objects.Clear();
        touching.Clear();
        Resources.prefabs.Clear();
        Input.held.Clear();
        time = 0.0f;
        quit = false;
    }

    /// <summary>
    /// Reads lines until the input ends or Application.Quit is called. A line is one frame, or N
    /// frames when its first word is N; its other words are held buttons or axis values.
    /// </summary>
    public static void Run(TextReader input)
    {
        StartBehaviours();
        string line;
        while (!quit && (line = input.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int frames = 1;
            int count;
            HashSet<string> held = new HashSet<string>();
            Dictionary<string, float> axes = new Dictionary<string, float>();
            foreach (string word in words)
            {
                string[] axis = word.Split('=');
                if (axis.Length == 2)
                {
                    axes[axis[0]] = float.Parse(axis[1], CultureInfo.InvariantCulture);
                }
                else if (word == words[0] && int.TryParse(word, out count))
                {
                    frames = count;
                }
                else
                {
                    held.Add(word);
                }
            }
            for (int i = 0; i < frames && !quit; i++)
            {
                Input.heldBefore = Input.held;
                Input.held = held;
                Input.axes = axes;
                Frame();
            }
            if (!quit)
            {
                PrintScene();
            }
        }
    }

    static void Frame()
    {
        time += Time.deltaTime;
        StartBehaviours();
        Send("FixedUpdate");
        Step();
        Send("Update");
        foreach (MonoBehaviour behaviour in Behaviours())
        {
            behaviour.Tick();
        }
    }

    static List<MonoBehaviour> Behaviours()
    {
        List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        foreach (GameObject gameObject in objects)
        {
            foreach (Component component in gameObject.components)
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviours.Add(behaviour);
                }
            }
        }
        return behaviours;
    }

    static void StartBehaviours()
    {
        foreach (MonoBehaviour behaviour in Behaviours())
        {
            if (!behaviour.started && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
        }
    }

    static void Send(string method)
    {
        foreach (MonoBehaviour behaviour in Behaviours())
        {
            behaviour.Call(method);
        }
    }

    internal static List<Collider2D> Colliders()
    {
        List<Collider2D> colliders = new List<Collider2D>();
        foreach (GameObject gameObject in objects)
        {
            if (gameObject.activeInHierarchy && gameObject.GetComponent<Collider2D>() != null)
            {
                colliders.Add(gameObject.GetComponent<Collider2D>());
            }
        }
        return colliders;
    }

    /// <summary>
    /// Moves each free body under gravity, pushes it out of the solid boxes it overlaps along the
    /// shallower axis, then sends the collision calls for the pairs that touch or have parted.
    /// </summary>
    static void Step()
    {
        List<Collider2D> colliders = Colliders();
        foreach (GameObject gameObject in objects.ToArray())
        {
            Rigidbody2D body = gameObject.GetComponent<Rigidbody2D>();
            Transform t = gameObject.transform;
            if (body == null || body.isKinematic || t.parent != null || !gameObject.activeInHierarchy)
            {
                continue;
            }
            body.velocity += new Vector2(0.0f, -9.81f) * Time.fixedDeltaTime;
            t.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
            Collider2D own = body.collider2D;
            foreach (Collider2D other in colliders)
            {
                Vector2 overlap = own == null || own.isTrigger || other == own || other.isTrigger ? Vector2.zero : own.Overlap(other);
                Vector2 away = t.position - other.transform.position;
                if (overlap.x > 0.0f && overlap.y > 0.0f && overlap.x < overlap.y)
                {
                    t.position += new Vector3(Math.Sign(away.x) * overlap.x, 0.0f, 0.0f);
                    body.velocity.x = 0.0f;
                }
                else if (overlap.x > 0.0f && overlap.y > 0.0f)
                {
                    t.position += new Vector3(0.0f, Math.Sign(away.y) * overlap.y, 0.0f);
                    body.velocity.y = 0.0f;
                }
            }
        }
        HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
        for (int i = 0; i < colliders.Count; i++)
        {
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Vector2 overlap = colliders[i].Overlap(colliders[j]);
                if (!colliders[i].isTrigger && !colliders[j].isTrigger && overlap.x > -0.001f && overlap.y > -0.001f)
                {
                    now.Add((colliders[i], colliders[j]));
                    Contact(colliders[i], colliders[j], touching.Contains((colliders[i], colliders[j])) ? "OnCollisionStay2D" : "OnCollisionEnter2D", 1);
                }
            }
        }
        foreach ((Collider2D, Collider2D) pair in touching)
        {
            if (!now.Contains(pair))
            {
                Contact(pair.Item1, pair.Item2, "OnCollisionExit2D", 0);
            }
        }
        touching = now;
    }

    /// <summary>
    /// Sends the call to both objects; each contact names the receiver's own collider and the
    /// normal of the touching faces, pointing from the other box to it.
    /// </summary>
    static void Contact(Collider2D a, Collider2D b, string method, int points)
    {
        Vector2 overlap = a.Overlap(b);
        foreach (Collider2D own in new Collider2D[] { a, b })
        {
            Collision2D collision = new Collision2D { contacts = new ContactPoint2D[points] };
            if (points > 0)
            {
                collision.contacts[0].otherCollider = own;
                Vector2 away = own.transform.position - (own == a ? b : a).transform.position;
                collision.contacts[0].normal = overlap.x < overlap.y ? new Vector2(Math.Sign(away.x), 0.0f) : new Vector2(0.0f, Math.Sign(away.y));
            }
            foreach (Component component in own.gameObject.components)
            {
                component.Call(method, collision);
            }
        }
    }

    /// <summary>
    /// A line for each active object that holds a SpriteRenderer: name, position, z rotation
    /// and x scale.
    /// </summary>
    static void PrintScene()
    {
        foreach (GameObject gameObject in objects)
        {
            Transform t = gameObject.transform;
            if (gameObject.activeInHierarchy && gameObject.GetComponent<SpriteRenderer>() != null)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} ({1:F2}, {2:F2}) rot {3} scale {4}", gameObject.name, t.position.x, t.position.y, t.eulerAngles.z, t.localScale.x));
            }
        }
    }
}
