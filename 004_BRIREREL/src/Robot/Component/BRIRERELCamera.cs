/*
 * A Unity component that can only be added to a GameObject that also has a Camera.
 */
using UnityEngine;

namespace BRIREREL.Robot.Component
{
    [RequireComponent(typeof(Camera))]
    public class BRIRERELCamera: MonoBehaviour
    {
        private void OnPreRender()
        {
           
        }
    }


}
