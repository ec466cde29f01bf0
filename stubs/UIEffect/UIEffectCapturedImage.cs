// Stand-in for Coffee.UIExtensions' UIEffectCapturedImage (plain, no rendering): there is no screen to capture.
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class UIEffectCapturedImage : MonoBehaviour
    {
        public void Capture() { }
    }
}
