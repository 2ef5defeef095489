/*
 * Counts Clock down by frame time and destroys its own GameObject on the first frame it reaches
 * zero or below.
 */
using UnityEngine;

namespace Module.Battle.View
{
    public class UIStrongholdPlayer : MonoBehaviour
    {
        public float Clock;

        private void Update()
        {
            Clock -= Time.deltaTime;
            if (Clock <= 0)
            {
                UnityEngine.GameObject.DestroyImmediate(this.gameObject);
            }
        }
    }
}
