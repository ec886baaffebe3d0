// Stands in for Cinemachine's virtual camera (its fields only; no camera brain).
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        [SerializeField] int m_Priority = 10;
        public Transform m_Follow;
        public Transform m_LookAt;
        public int Priority { get { return m_Priority; } set { m_Priority = value; } }
        public Transform Follow { get { return m_Follow; } set { m_Follow = value; } }
        public Transform LookAt { get { return m_LookAt; } set { m_LookAt = value; } }
    }
}
