/*
 * Serializable data holder with a name, defaulting to empty rather than null, and two flags.
 */
using System;
using UnityEngine;

namespace BRIREREL
{
    [Serializable]
    public class BRIRERELWiFiSSIDInfo {

        public BRIRERELWiFiSSIDInfo() { }

        public string Name = string.Empty;
        public bool HasPassword;
        public bool Connected;
    }
}
