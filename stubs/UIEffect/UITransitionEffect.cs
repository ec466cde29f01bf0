// Stand-in for Coffee.UIExtensions' UITransitionEffect (plain, no rendering): an effect factor that Hide moves to 0 over its duration.
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class UITransitionEffect : MonoBehaviour
    {
        [SerializeField] float m_EffectFactor = 1f;
        [SerializeField] float m_Duration = 1f;
        bool hiding;

        public float effectFactor { get => m_EffectFactor; set => m_EffectFactor = Mathf.Clamp01(value); }

        public void Hide() => hiding = true;

        void Update()
        {
            if (!hiding) return;
            effectFactor = m_Duration > 0f ? m_EffectFactor - Time.deltaTime / m_Duration : 0f;
            if (m_EffectFactor <= 0f) hiding = false;
        }
    }
}
