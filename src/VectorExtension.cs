/*
 * Computes a launch velocity that carries a projectile from source to target at a given elevation
 * angle under Physics.gravity.
 */
using UnityEngine;

public class VectorExtension : MonoBehaviour
{
    public static Vector3 CalcBallisticVelocityVector(Vector3 source, Vector3 target, float angle)
    {
        Vector3 direction = target - source;
        // The height difference h is split off, the direction is rebuilt to rise at the given
        // angle over the horizontal distance, and that distance is corrected by h/tan(a) before
        // applying v = sqrt(d·g/sin 2a).
        float h = direction.y;
        direction.y = 0;
        float distance = direction.magnitude;
        float a = angle * Mathf.Deg2Rad;
        direction.y = distance * Mathf.Tan(a);
        distance += h / Mathf.Tan(a);

        // Calculate velocity
        float velocity = Mathf.Sqrt(distance * Physics.gravity.magnitude / Mathf.Sin(2 * a));
        return velocity * direction.normalized;
    }
}
