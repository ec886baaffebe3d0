// Stands in for Cinemachine's virtual camera and its brain (the camera takes the live vcam's pose).
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        [SerializeField] int m_Priority = 10;
        public int Priority { get { return m_Priority; } set { m_Priority = value; } }
        internal static readonly List<CinemachineVirtualCamera> active = new List<CinemachineVirtualCamera>();
        void OnEnable() { active.Remove(this); active.Add(this); }
        void OnDisable() { active.Remove(this); }
    }

    // Live vcam: the active one of highest priority, the latest enabled on a tie.
    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            CinemachineVirtualCamera live = null;
            CinemachineVirtualCamera.active.RemoveAll(v => v == null);
            foreach (CinemachineVirtualCamera v in CinemachineVirtualCamera.active) if (live == null || v.Priority >= live.Priority) live = v;
            if (live == null) return;
            transform.position = live.transform.position;
            transform.rotation = live.transform.rotation;
        }
    }
}
