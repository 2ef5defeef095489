using BRIREREL;
using BRIREREL.Foundations;
using BRIREREL.Native;
using COMMON;
using UnityEngine;

namespace Base.UTIL
{
    /// <summary>
    /// Takes the program files (.dsp) a phone's system hands to the app (opened with it or shared
    /// to it): each is imported into the LAB's projects and announced with
    /// DspReceiverEvent.GetDspPath, which the LAB's pages show. The desktop's native layer hands
    /// none (there the LAB opens files through its open dialog), so on it this listens to nothing.
    /// </summary>
    public class BRIRERELDspReceiveController : MonoBehaviour
    {
        private void Start()
        {
            if (BRIRERELNative.Android != null)
            {
                BRIRERELNative.Android.OnRecvDSPFile += OnRecvDSPFile;
            }
            if (BRIRERELNative.iOS != null)
            {
                BRIRERELNative.iOS.OnRecvDSPFile += OnRecvDSPFile;
            }
        }

        private void OnDestroy()
        {
            if (BRIRERELNative.Android != null)
            {
                BRIRERELNative.Android.OnRecvDSPFile -= OnRecvDSPFile;
            }
            if (BRIRERELNative.iOS != null)
            {
                BRIRERELNative.iOS.OnRecvDSPFile -= OnRecvDSPFile;
            }
        }

        /// <summary>The native side calls from its own thread; the import runs on the main thread.</summary>
        private void OnRecvDSPFile(string path)
        {
            BRIRERELThreading.Instance.DispatchOnMainThread(() =>
            {
                var project = Singleton<BRIRERELLabManager>.Instance.OnReceivedDspFile(path);
                if (project != null)
                {
                    EventMachine.SendEvent(DspReceiverEvent.GetDspPath, project);
                }
            });
        }
    }
}
