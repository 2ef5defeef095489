/*
 * Base component whose virtual Hit does nothing until overridden.
 */
using UnityEngine;

namespace Base.CONTROL
{
    public class VirtualTargetBase : MonoBehaviour
    {
        public virtual void Hit()
        {
        }
    }
}
