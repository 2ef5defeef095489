/*
 * Overview panel that fills labels with version strings. Awake writes the app version directly,
 * then subscribes to a series of firmware-version keys through the service manager's Command. Each
 * callback writes the reported string into the label at a fixed child path. Every subscription
 * passes this as its owner, and OnDestroy hands that same owner to StopListening. Numbered modules
 * (armor 1 to 6, electronic turn 1 to 4) get an index prefix so their lines stay distinguishable.
 * The claw version is subscribed only from inside the callback of a separate connection key, once
 * that key reports true.
 */
using BRIREREL;
using BRIREREL.Foundations;
using UnityEngine;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    public class ViewPandect : UITool
    {
        /// <summary>
        /// Returns a fixed literal that serves as this tool's name.
        /// </summary>
        public override string GetName()
        {
            return "纵览";
        }

        private void Awake()
        {
            // Application.version is Unity's player version string from the build settings, so
            // this label needs no device data and is filled synchronously.
            transform.Find("Viewport/Content/AppVersionNode/Text").GetComponent<Text>().text = Application.version;
            // Callbacks look the label up with transform.Find on every delivery instead of caching
            // it, so a renamed or missing node makes Find return null and the assignment throw
            // inside the callback. When result.Succeeded is false the label is left untouched and
            // keeps whatever text it had before, which is the prefab default on first run.
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.FlightControllerVersion, this, result =>
            {
                if (result.Succeeded)
                {
                    transform.Find("Viewport/Content/FlightControllerFirmwareNode/Text").GetComponent<Text>().text =
                        result.Value.StringValue;
                }
            }, true);

            // This follows the same pattern as the flight controller listener: only successful
            // results reach the label, and the raw StringValue is shown without any formatting.
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.CameraFirmwareVersion, this,
                result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/CameraFirmwareNode/Text").GetComponent<Text>().text =
                            result.Value.StringValue;
                    }
                }, true);

            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.GimbalFirmwareVersion, this,
                result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/GimbalFirmwareNode/Text").GetComponent<Text>().text =
                            result.Value.StringValue;
                    }
                }, true);

            // Each key has its own node, so adding a module means adding both a key subscription
            // here and a matching node in the prefab.
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.WaterGunFirmwareVersion, this,
                result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/WaterGunFirmwareNode/Text").GetComponent<Text>().text =
                            result.Value.StringValue;
                    }
                }, true);

            // Armor modules are reported under six separate keys, one per index, and each key
            // feeds its own Text1 to Text6 child of ArmorFirmwareNode.
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.ArmorFirmwareVersion1, this,
                result =>
                {
                    if (result.Succeeded)
                    {
                        // The index prefix is hard-coded in each callback. If
                        // ArmorFirmwareVersion3 reports a value V, Text3 shows "3 - V". The
                        // prefix, the key and the node name have to agree, or a line is shown
                        // under the wrong number.
                        transform.Find("Viewport/Content/ArmorFirmwareNode/Text1").GetComponent<Text>().text =
                            "1 - " + result.Value.StringValue;
                    }
                }, true);
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.ArmorFirmwareVersion2, this,
                result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/ArmorFirmwareNode/Text2").GetComponent<Text>().text =
                            "2 - " + result.Value.StringValue;
                    }
                }, true);
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.ArmorFirmwareVersion3, this,
                result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/ArmorFirmwareNode/Text3").GetComponent<Text>().text =
                            "3 - " + result.Value.StringValue;
                    }
                }, true);
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.ArmorFirmwareVersion4, this,
                result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/ArmorFirmwareNode/Text4").GetComponent<Text>().text =
                            "4 - " + result.Value.StringValue;
                    }
                }, true);
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.ArmorFirmwareVersion5, this,
                result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/ArmorFirmwareNode/Text5").GetComponent<Text>().text =
                            "5 - " + result.Value.StringValue;
                    }
                }, true);
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.ArmorFirmwareVersion6, this,
                result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/ArmorFirmwareNode/Text6").GetComponent<Text>().text =
                            "6 - " + result.Value.StringValue;
                    }
                }, true);

            // Vision and perception versions use separate keys and nodes and are shown without a
            // prefix.
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.VisionSystemFirmwareVersion,
                this,
                result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/VisionFirmwareNode/Text").GetComponent<Text>().text =
                            result.Value.StringValue;
                    }
                }, true);

            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(
                BRIRERELKeys.PerceptionSystemFirmwareVersion, this, result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/PerceptionFirmwareNode/Text").GetComponent<Text>().text =
                            result.Value.StringValue;
                    }
                }, true);

            // Electronic turn modules follow the armor scheme with four indexed keys; for example,
            // ElectronicTurnFirmwareVersion2 reporting V shows "2 - V" in Text2.
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.ElectronicTurnFirmwareVersion1,
                this, result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/ElectronicTurnFirmwareNode/Text1").GetComponent<Text>()
                                 .text =
                            "1 - " + result.Value.StringValue;
                    }
                }, true);
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.ElectronicTurnFirmwareVersion2,
                this, result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/ElectronicTurnFirmwareNode/Text2").GetComponent<Text>()
                                 .text =
                            "2 - " + result.Value.StringValue;
                    }
                }, true);
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.ElectronicTurnFirmwareVersion3,
                this, result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/ElectronicTurnFirmwareNode/Text3").GetComponent<Text>()
                                 .text =
                            "3 - " + result.Value.StringValue;
                    }
                }, true);
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.ElectronicTurnFirmwareVersion4,
                this, result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/ElectronicTurnFirmwareNode/Text4").GetComponent<Text>()
                                 .text =
                            "4 - " + result.Value.StringValue;
                    }
                }, true);
            // Three Robomaster1860 keys feed three different nodes. The Sk key writes to the node
            // named Robomaster1860ScratchFirmwareNode, so here the key names and node names do not
            // match one to one.
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(
                BRIRERELKeys.Robomaster1860FirmwareVersion, this, result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/Robomaster1860FirmwareNode/Text").GetComponent<Text>()
                                 .text =
                            result.Value.StringValue;
                    }
                }, true);

            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.Robomaster1860FirmwareVersionCan,
                this, result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/Robomaster1860CANFirmwareNode/Text")
                                 .GetComponent<Text>().text =
                            result.Value.StringValue;
                    }
                }, true);

            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.Robomaster1860FirmwareVersionSk,
                this, result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/Robomaster1860ScratchFirmwareNode/Text")
                                 .GetComponent<Text>().text =
                            result.Value.StringValue;
                    }
                }, true);

            // GimbalElectromagneticFirmwareVersion feeds GimbalElectronicFirmwareNode. The key and
            // node names differ, so trace this label by its node path.
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(
                BRIRERELKeys.GimbalElectromagneticFirmwareVersion, this, result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/GimbalElectronicFirmwareNode/Text").GetComponent<Text>()
                                 .text =
                            result.Value.StringValue;
                    }
                }, true);

            // The battery version uses the plain single-key pattern, with no prefix.
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.BatteryFirmwareVersion, this,
                result =>
                {
                    if (result.Succeeded)
                    {
                        transform.Find("Viewport/Content/BatteryFirmwareNode/Text").GetComponent<Text>().text =
                            result.Value.StringValue;
                    }
                }, true);
            
            // The claw is handled in two stages: this listener watches the connection key, and
            // only a successful true value registers the listener for the claw version itself.
            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.ClawFirmwareVersionConnnected, this,
                result =>
                {
                    if (result.Succeeded)
                    {
                        // This is logged on every successful delivery of the connection key,
                        // before BoolValue is checked, so the message appears even when the value
                        // is false.
                        Debug.Log("Claw: Claw Connected...");
                        if (result.Value.BoolValue)
                        {
                            // This listener is registered from inside the outer callback with the
                            // same owner, this, so it is registered again on each successful true
                            // delivery of the connection key. It fills ClawFirmwareNode only when
                            // its own result succeeds.
                            Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.ClawFirmwareVersion, this,
                                result1 =>
                                {
                                    if (result1.Succeeded)
                                    {
                                        transform.Find("Viewport/Content/ClawFirmwareNode/Text").GetComponent<Text>().text =
                                            result1.Value.StringValue;
                                    }
                                }, true);
                        }
                    }
                }, true);
        }

        private void OnDestroy()
        {
            // The callbacks in Awake dereference this component's transform. StopListening
            // receives the same owner object that every StartListeningOnKey call in Awake passed,
            // including the nested claw call.
            Singleton<BRIRERELServiceManager>.Instance.Command.StopListening(this);
        }
    }
}
