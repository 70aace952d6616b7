/*
 * Finds where a 2D collider is hit by casting a ray from a transform toward that collider's
 * position.
 */
using UnityEngine;

public static class CollisionExtension
{
    public static Vector3 GetContactPoint (Transform transform, Collider2D collision)
    {
        // The mask 1 << layer limits the 1000-unit ray to the target's own layer, and a miss
        // returns Vector3.zero.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, (collision.transform.position - transform.position).normalized, 1000, 1 << collision.gameObject.layer);
        if (hit.collider != null)
            return hit.point;
        else
            return Vector3.zero;
    }

    public static void ee( )
    {
        
    }
}
