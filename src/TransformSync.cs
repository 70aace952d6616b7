/*
 * On each physics step, copies the target's world position, world rotation and local scale onto
 * this object, as the three flags select; _target must be assigned whenever any flag is on.
 */
using UnityEngine;

public class TransformSync : MonoBehaviour
{
    public Transform _target;
    public bool _syncPosition;
    public bool _syncRotation;
    public bool _syncLocalScale;
    private void FixedUpdate()
    {
        if (_syncPosition)
            transform.position = _target.position;
        if (_syncRotation)
            transform.rotation = _target.rotation;
        if (_syncLocalScale)
            transform.localScale = _target.localScale;
    }
}
