/*
 * Audio recording debug panel whose roar algorithm handlers send a BRIRERELBoolParamValue under
 * AUDIO_ROAR_ALGORITHM_ON through the service manager's command. The on and off handlers differ
 * only in the bool they send, and both pass a null callback. GetName supplies the label the UITool
 * base asks for.
 */
using COMMON;
using BRIREREL;
using Base.TOOL;
using BRIREREL.Foundations;
namespace Module.InnerTools.View
{
    public class ViewAudioRecord : UITool
    {
        public override string GetName()
        {
            return "录音";
        }

        void OnDestroy()
        {
        }

        public void OnSingleTrackButtonClicked()
        {
        }

        public void OnDualTrackButtonClicked()
        {
        }

        public void OnRate32000ButtonClicked()
        {         
        }

        public void OnRate44100ButtonClicked()
        {          
        }

        public void OnRate48000ButtonClicked()
        {           
        }

        public void OnDenoiseOnButtonClicked()
        {            
        }

        public void OnDenoiseOffButtonClicked()
        {            
        }

        public void OnFileFormatAACButtonClicked()
        {           
        }

        public void OnFileFormatWAVButtonClicked()
        {            
        }

        public void OnAudioFormatPcmButtonClicked()
        {
        }

        public void OnAudioFormatDpcmButtonClicked()
        {
        }

        public void onAudioFormatAacButtonClicked()
        {
        }

        public void onAudioFormatOpusButtonClicked()
        {
        }

        public void OnRoarAlgorithmOnButtonClicked()
        {
            // true turns the roar algorithm on; the matching off handler sends false under the
            // same key.
            var param = new BRIRERELBoolParamValue(true);
            // With a null callback, whether the device accepted the value is not reported to this
            // panel.
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.AUDIO_ROAR_ALGORITHM_ON, param, null);
        }

        public void OnRoarAlgorithmOffButtonClicked()
        {
            var param = new BRIRERELBoolParamValue(false);
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.AUDIO_ROAR_ALGORITHM_ON, param, null);
        }

        public void OnSoundCardIDChanged(string s)
        {
        }

        public void OnDeviceIDChanged(string s)
        {
        }

        public void OnBitChanged(string s)
        {
        }

        public void OnPeroidSizeChanged(string s)
        {
        }

        public void OnPeroidCountChanged(string s)
        {
        }

        public void OnVolumnChanged(string s)
        {
        }
    }
}
