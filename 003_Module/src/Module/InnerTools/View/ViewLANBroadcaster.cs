/*
 * Displays this device's app ID, current connect IP and SSID, and keeps one row per robot
 * broadcast heard on the local network. Start caches a template row and subscribes to three change
 * events on the connection service and network manager; OnDestroy removes the same handlers and
 * forgets the rows. Broadcast updates reuse rows by key, clone the template for new keys and hide
 * rows whose key is missing, so rows are not destroyed while the view lives. mTargetIP is shared
 * between the IP handler and row drawing to highlight the connected robot.
 */
using BRIREREL;
using BRIREREL.Foundations;
using System.Collections.Generic;
using UnityEngine;
using BRIREREL.Robot.Service;
using BRIREREL.Base.Service;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    public class ViewLANBroadcaster : UITool
    {
        /// <summary>
        /// Set from outside this class; holds the AppIDValue, TargetIPValue and SSIDValue labels.
        /// </summary>
        public GameObject InfoNode;

        /// <summary>
        /// Template row that is cloned for every new broadcast key; clones are placed under the
        /// template's own parent.
        /// </summary>
        private GameObject mModelItem;
        /// <summary>
        /// IP of the current connection, compared against each row's IP to switch on its Bkgnd
        /// highlight.
        /// </summary>
        private string mTargetIP;

        public override string GetName()
        {
            return "组网";
        }

        public void Start()
        {
            mModelItem = transform.Find("Viewport/Content/BroadcastMessageNode").gameObject;

            BRIRERELServiceManager.Instance.Connection.OnBroadcastMessageChanged += this.OnBroadcastMessageChanged;
            BRIRERELServiceManager.Instance.Connection.OnConnectIPChanged += this.OnTargetIPChanged;
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnSSIDChanged;

            string appid = BRIRERELHelper.GetAppID().ToString();
            mTargetIP = BRIRERELServiceManager.Instance.Connection.CurrentConnectIP;            
            string ssid = BRIRERELNetworkManager.DefaultManager().SSID;

            InfoNode.transform.Find("AppIDValue").GetComponent<Text>().text = appid;
            // Unlike the change handlers, Start writes the raw values, so a null or empty IP or
            // SSID shows as blank rather than N/A.
            InfoNode.transform.Find("TargetIPValue").GetComponent<Text>().text = mTargetIP;
            InfoNode.transform.Find("SSIDValue").GetComponent<Text>().text = ssid;
        }

        void OnDestroy()
        {
            BRIRERELServiceManager.Instance.Connection.OnBroadcastMessageChanged -= this.OnBroadcastMessageChanged;
            BRIRERELServiceManager.Instance.Connection.OnConnectIPChanged -= this.OnTargetIPChanged;
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnSSIDChanged;

            mMessageDict.Clear();
        }

        public void OnTargetIPChanged(string obj)
        {
            Text value = InfoNode.transform.Find("TargetIPValue").GetComponent<Text>();

            // Null or empty is shown as N/A, but the raw value is still stored in mTargetIP.
            if (string.IsNullOrEmpty(obj))
            {
                value.text = "N/A";
            }
            else
            {
                value.text = obj;
            }

            // Only the info label is redrawn here. Existing row highlights change on the next
            // broadcast update, when UpdateGameObject compares against the new mTargetIP.
            mTargetIP = obj;
        }

        public void OnSSIDChanged(string obj)
        {
            Text value = InfoNode.transform.Find("SSIDValue").GetComponent<Text>();

            if (string.IsNullOrEmpty(obj))
            {
                value.text = "N/A";
            }
            else
            {
                value.text = obj;
            }
        }

        public void OnBroadcastMessageChanged(Dictionary<string, BRIRERELConnectionController.BRIRERELRobotBroadcastMessage> dict)
        {
            // First pass refreshes or creates a row for each key in the new snapshot, reactivating
            // rows hidden earlier.
            foreach (var message in dict)
            {
                if (mMessageDict.ContainsKey(message.Key))
                {
                    GameObject obj = mMessageDict[message.Key];
                    UpdateGameObject(obj, message.Value);
                    obj.SetActive(true);
                }
                else
                {
                    GameObject obj = GameObject.Instantiate(mModelItem, mModelItem.transform.parent);
                    UpdateGameObject(obj, message.Value);
                    obj.SetActive(true);
                    mMessageDict.Add(message.Key, obj);
                }
            }

            // Second pass hides rows for keys absent from the snapshot; they stay in mMessageDict
            // and are reused if the key returns. Only SetActive is called, so reading mMessageDict
            // by index inside the loop does not modify the collection.
            foreach (var kvp in mMessageDict)
            {
                if (!dict.ContainsKey(kvp.Key))
                {
                    mMessageDict[kvp.Key].SetActive(false);
                }
            }
        }

        private void UpdateGameObject(GameObject obj, BRIRERELConnectionController.BRIRERELRobotBroadcastMessage message)
        {
            Transform objTransform = obj.transform;

            Text text = objTransform.Find("IP").GetComponent<Text>();
            if (text != null)
            {
                text.text = message.IP;
            }

            text = objTransform.Find("AppID").GetComponent<Text>();
            if (text != null)
            {
                text.text = message.AppID.ToString();
            }

            text = objTransform.Find("MAC").GetComponent<Text>();
            if (text != null)
            {
                 text.text = message.MAC;
            }

            text = objTransform.Find("Pairing").GetComponent<Text>();
            if (text != null)
            {
                // Pairing flag is shown as YES or NO.
                text.text = message.IsPairing ? "YES" : "NO";
            }

            var bkgnd = objTransform.Find("Bkgnd").gameObject;
            if (bkgnd != null)
            {
                // The highlight is on only for the row whose IP equals mTargetIP exactly.
                bkgnd.SetActive(mTargetIP == message.IP);
            }
        }

        /// <summary>
        /// Maps broadcast key to its row; it is filled only in OnBroadcastMessageChanged and
        /// cleared in OnDestroy.
        /// </summary>
        private Dictionary<string, GameObject> mMessageDict = new Dictionary<string, GameObject>();
    }
}
