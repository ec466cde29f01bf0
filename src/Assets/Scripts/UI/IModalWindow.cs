/*
 * Base for modal windows: each stays on UIModalStack from Awake until OnDestroy.
 */
using UnityEngine;

namespace SOLDANO
{
    public abstract class IModalWindow : MonoBehaviour
    {
        protected virtual void Awake()
        {
            UIModalStack.Push(this);
        }

        protected virtual void OnDestroy()
        {
            UIModalStack.Remove(this);
        }
    }
}
