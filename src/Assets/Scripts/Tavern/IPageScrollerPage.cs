using UnityEngine;

namespace SOLDANO
{
    /// <summary>
    /// Abstract base so a scroller can fill pages of any type by index.
    /// </summary>
    public abstract class IPageScrollerPage : MonoBehaviour
    {
        // pageIdx is -1 when there is no page to show.
        public abstract void Initialize(int pageIdx);
    }
}
