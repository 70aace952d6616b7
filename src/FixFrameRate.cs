/*
 * Copies _targetFrameRate into Application.targetFrameRate once, when the component starts.
 */
using UnityEngine;

public class FixFrameRate : MonoBehaviour
{
    public int _targetFrameRate = 60;

    private void Start()
    {
        Application.targetFrameRate = _targetFrameRate;
    }
}
