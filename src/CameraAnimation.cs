/*
 * Zooms the virtual camera in from an orthographic size of 0.1 to its authored size over two
 * seconds at start. Only when that tween completes does it unlock the player controller and mark
 * the game as running.
 */
using UnityEngine;
using Cinemachine;
using DG.Tweening;

public class CameraAnimation : MonoBehaviour
{
    public CinemachineVirtualCamera _vCam;
    // Start is called before the first frame update
    void Start()
    {
        float _actualSize = _vCam.m_Lens.OrthographicSize;

        _vCam.m_Lens.OrthographicSize = 0.1f;
        DOTween.To(() => _vCam.m_Lens.OrthographicSize, x => _vCam.m_Lens.OrthographicSize = x, _actualSize, 2).Play().OnComplete(() =>
        {
            CharacterController.instance._locked = false;
            GameManager._instance._inGame = true;
        });
    }
}
