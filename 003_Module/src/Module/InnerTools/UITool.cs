/*
 * Abstract Unity component base that makes each subclass report a name.
 */
using UnityEngine;

namespace Module.InnerTools
{
    public abstract class UITool : MonoBehaviour
    {

        public abstract string GetName();
    }
}
