/*
 * Switches between Cinemachine virtual cameras by priority and shakes whichever one was last
 * selected. The first instance to wake becomes the static _instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using DG.Tweening;

public class CameraManager : MonoBehaviour
{
    public static CameraManager _instance;

    public int _actualCamID;
    public List<CinemachineVirtualCamera> _virtualCameras;

    private void Awake()
    {
        if (_instance == null) _instance = this;
    }

    public void ChangeView(int id)
    {
        foreach(CinemachineVirtualCamera vc in _virtualCameras)
        {
            vc.Priority = 0;
        }
        // Only the chosen camera keeps priority 1, so Cinemachine blends to it. The id must be a
        // valid index into _virtualCameras.
        _virtualCameras[id].Priority = 1;
        _actualCamID = id;
    }

    public void ShakeActualCam(float duration, float strenght, int vibrato, float randomness)
    {
        // Shakes the current camera's transform with a fade-out, run in late update.
        _virtualCameras[_actualCamID].transform.DOShakePosition(duration, strenght, vibrato, randomness, false, true).SetUpdate(UpdateType.Late).Play();
    }
}
