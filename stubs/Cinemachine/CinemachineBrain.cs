// Stand-in of Cinemachine's CinemachineBrain (the camera blend settings the scripts change) for running the game's scripts outside Unity.
using UnityEngine;

namespace Cinemachine
{
    [System.Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style
        {
            EaseInOut,
        }

        public Style m_Style;
        /// <summary>Seconds a blend between two cameras takes.</summary>
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);
    }
}
