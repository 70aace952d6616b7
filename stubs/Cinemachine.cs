// Stand-in for Cinemachine: a virtual camera component with its priority and lens settings.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 10 };
    }
}
