/*
 * Spawns an animated tutorial pointer over the top panel's sin category view. Callers keep the
 * returned object and call Destroy when the awaited action happens.
 */
using UnityEngine;

namespace GARROTIX
{
    public class TutorialPointers : MonoBehaviour
    {
        public Animator pointerAnim;

        public enum PType
        {
            ThumbClick,
            BalanceSwap,
            ClockClick,
        }

        public static TutorialPointers Spawn(Game game, PType type)
        {
            GameObject go = Instantiate(game.uiPrefabs.TutorialPrefab, game.rt);
            TutorialPointers tp = go.GetComponent<TutorialPointers>();

            var baseRT = tp.transform.Find("Container").GetComponent<RectTransform>();
            var origRT = game.topPanel.sinCategories.GetComponent<RectTransform>();

            // Container is parented beside the sin category view for a moment, so copying its
            // anchors, position and size gives the same rect. It is then moved back under the
            // pointer, keeping its world placement.
            baseRT.SetParent(origRT.parent, false);

            baseRT.anchorMin = origRT.anchorMin;
            baseRT.anchorMax = origRT.anchorMax;
            baseRT.anchoredPosition = origRT.anchoredPosition;
            baseRT.sizeDelta = origRT.sizeDelta;

            baseRT.SetParent(tp.transform, true);
            tp.Show(type);
            return tp;
        }

        public void Show(PType type)
        {
            switch (type)
            {
                // Each type plays its animator state from the start on layer 0.
                case PType.ThumbClick: pointerAnim.Play("ThumbClick", 0, 0.0f);break;
                case PType.BalanceSwap: pointerAnim.Play("BalanceSwap", 0, 0.0f);break;
                case PType.ClockClick: pointerAnim.Play("ClockClick", 0, 0.0f); break;
            }
        }

        public void Destroy()
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
