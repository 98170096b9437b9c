// A stand-in for the Unity engine, not the engine itself: boxes, bodies, raycasts, contacts.
using System;

namespace UnityEngine;

public enum ForceMode2D
{
    Force,
    Impulse
}

/// <summary>
/// A body that the physics step moves under gravity while it has no parent.
/// </summary>
public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float mass = 1.0f;
    public bool isKinematic;

    public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
    {
        velocity += mode == ForceMode2D.Force ? force / mass * Time.fixedDeltaTime : force / mass;
    }
}

/// <summary>
/// A box of the given size centred on the transform.
/// </summary>
public class Collider2D : Component
{
    public bool isTrigger;
    public Vector2 size = new Vector2(1.0f, 1.0f);

    /// <summary>
    /// How far the two boxes overlap on each axis; negative where they are apart.
    /// </summary>
    internal Vector2 Overlap(Collider2D other)
    {
        Vector2 d = transform.position - other.transform.position;
        return new Vector2((size.x + other.size.x) / 2.0f - Math.Abs(d.x), (size.y + other.size.y) / 2.0f - Math.Abs(d.y));
    }
}

public struct ContactPoint2D
{
    public Collider2D otherCollider;
    public Vector2 normal;
}

public class Collision2D
{
    public ContactPoint2D[] contacts;
}

public struct RaycastHit2D
{
    public Transform transform;

    public static implicit operator bool(RaycastHit2D hit)
    {
        return hit.transform != null;
    }
}

public static class Physics2D
{
    /// <summary>
    /// The nearest active collider on a layer in the mask whose box the segment crosses; a start
    /// inside a box counts.
    /// </summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        RaycastHit2D hit = new RaycastHit2D();
        float nearest = distance;
        foreach (Collider2D box in SceneHost.Colliders())
        {
            if ((layerMask & (1 << box.gameObject.layer)) == 0)
            {
                continue;
            }
            Vector2 centre = box.transform.position;
            float enter = 0.0f;
            float exit = distance;
            Clip(origin.x - centre.x, direction.x, box.size.x, ref enter, ref exit);
            Clip(origin.y - centre.y, direction.y, box.size.y, ref enter, ref exit);
            if (enter <= exit && enter <= nearest)
            {
                nearest = enter;
                hit.transform = box.transform;
            }
        }
        return hit;
    }

    /// <summary>
    /// Narrows [enter, exit] to the part of the ray inside the box's slab on one axis.
    /// </summary>
    static void Clip(float start, float dir, float size, ref float enter, ref float exit)
    {
        float half = size / 2.0f;
        if (dir == 0.0f)
        {
            if (Math.Abs(start) > half)
            {
                exit = -1.0f;
            }
            return;
        }
        float a = (-half - start) / dir;
        float b = (half - start) / dir;
        enter = Math.Max(enter, Math.Min(a, b));
        exit = Math.Min(exit, Math.Max(a, b));
    }
}
