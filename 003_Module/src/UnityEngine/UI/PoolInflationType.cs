using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public enum PoolInflationType
    {
        /// <summary>
        /// INCREMENT grows by the base size, e.g. 10 to 20 to 30; DOUBLE gives 10, 20, 40.
        /// </summary>
        INCREMENT, // increase the pool by one based on the initial base size when expanding
        DOUBLE // double the size each time we expand the pool
    }
}
