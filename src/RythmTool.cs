/*
 * Inspector context-menu tool that copies this object's rhythm settings onto every active
 * RythmObject in the scene, itself included.
 */
using UnityEngine;

public class RythmTool : RythmObject
{
    [ContextMenu("Set All Rhythm Object")]
    public void SetAllRhythmObject()
    {
        // FindObjectsOfType skips inactive objects, so those keep their own values.
        var rythmObjects = FindObjectsOfType<RythmObject>();

        for (int i = 0; i < rythmObjects.Length; i++)
        {
            rythmObjects[i]._audiopeer = _audiopeer;
            rythmObjects[i]._wantedValue = _wantedValue;
            rythmObjects[i]._range = _range;
            rythmObjects[i]._band = _band;
        }
    }
}
