// Stands in for Cinemachine's virtual camera (its fields only; no camera brain).
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        [SerializeField] int m_Priority = 10;
        public int Priority { get { return m_Priority; } set { m_Priority = value; } }
        public abstract Transform Follow { get; set; }
        public abstract Transform LookAt { get; set; }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_Follow;
        public Transform m_LookAt;
        public override Transform Follow { get { return m_Follow; } set { m_Follow = value; } }
        public override Transform LookAt { get { return m_LookAt; } set { m_LookAt = value; } }
    }
}
