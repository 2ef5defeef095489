/*
 * Builds the text of a setup QR code. It packs a bit header, a random code, a country code, the
 * SSID, the password and, when present, a BSSID and a port into one byte array. The array then
 * goes through BRIRERELCommonAlgorithm.SimpleEncrypt and Base64Encode, and GetBSSIDBytes turns the
 * BSSID text into six raw bytes.
 */
using System;
using System.Text;
using BRIREREL.Foundations;

namespace BRIREREL.Robot
{
    public static class DJIQRCodeTool
    {
        public static string GetQRMessage(ulong pRandCode, string pCC, 
            string pSSID, string pPwd, string pBSSID, ushort pPort)
        {
            // An empty or null country code falls back to "CN", so the country bytes are never
            // empty.
            if (String.IsNullOrEmpty(pCC))
            {
                pCC = "CN";
            }

            // Null SSID and password become empty strings, because Encoding.UTF8.GetBytes throws
            // on a null string.
            if (String.IsNullOrEmpty(pSSID))
            {
                pSSID = "";
            }

            if (String.IsNullOrEmpty(pPwd))
            {
                pPwd = "";
            }

            bool hasBssid = true;
            if (String.IsNullOrEmpty(pBSSID))
            {
                hasBssid = false;
            }

            bool hasPort = true;
            // pPort is unsigned, so this test is true only for port 0, which means the port is
            // left out.
            if (pPort <= 0)
            {
                hasPort = false;
            }

            // BitConverter writes bytes in the platform's byte order. The random code takes 8
            // bytes and the header and port take 2 bytes each.
            byte[] randBytes = BitConverter.GetBytes(pRandCode);
            byte[] ccBytes = Encoding.UTF8.GetBytes(pCC);
            byte[] ssidBytes = Encoding.UTF8.GetBytes(pSSID);
            byte[] pwdBytes = Encoding.UTF8.GetBytes(pPwd);
            byte[] bssidBytes = GetBSSIDBytes(pBSSID);
            byte[] portBytes = BitConverter.GetBytes(pPort);

            int ssidLength = ssidBytes.Length;
            int pwdLength = pwdBytes.Length;
            int hasBssidNum = hasBssid ? 1 : 0;

            // Header bits: SSID byte length in bits 0–5, password length in bits 6–10, BSSID flag
            // in bit 11, port flag in bit 12. For SSID "home" (4), an 8-byte password, a BSSID and
            // no port: (1<<11)|(8<<6)|4 = 2564 = 0x0A04.
            byte[] headerBytes = BitConverter.GetBytes(
                (ushort)(
                ((hasPort ? 1:0) << 12) | 
                (hasBssidNum << 11) | 
                (pwdLength << 6) | 
                ssidLength));

            // bssidBytes is empty when there is no BSSID, so only the port needs an extra length
            // case.
            int infoLength = headerBytes.Length + randBytes.Length + ccBytes.Length + ssidBytes.Length + pwdBytes.Length + bssidBytes.Length;
            if (hasPort)
            {
                infoLength = headerBytes.Length + randBytes.Length + ccBytes.Length + ssidBytes.Length + pwdBytes.Length + bssidBytes.Length + portBytes.Length;
            }
            byte[] infoBytes = new byte[infoLength];
            int index = 0;
            // The fields are written in a fixed order: header, random code, country, SSID,
            // password, then optional BSSID and optional port. The header's lengths and flags are
            // what let a reader split them apart.
            Array.Copy(headerBytes, 0, infoBytes, index, headerBytes.Length);
            index += headerBytes.Length;
            Array.Copy(randBytes, 0, infoBytes, index, randBytes.Length);
            index += randBytes.Length;
            Array.Copy(ccBytes, 0, infoBytes, index, ccBytes.Length);
            index += ccBytes.Length;
            Array.Copy(ssidBytes, 0, infoBytes, index, ssidBytes.Length);
            index += ssidBytes.Length;
            Array.Copy(pwdBytes, 0, infoBytes, index, pwdBytes.Length);
            index += pwdBytes.Length;

            if (hasBssid)
            {
                Array.Copy(bssidBytes, 0, infoBytes, index, bssidBytes.Length);
                index += bssidBytes.Length;
            }

            if (hasPort)
            {
                Array.Copy(portBytes, 0, infoBytes, index, portBytes.Length);
                index += portBytes.Length;
            }

            infoBytes = BRIRERELCommonAlgorithm.SimpleEncrypt(infoBytes);

            return BRIRERELCommonAlgorithm.Base64Encode(infoBytes);
        }

        /// <summary>
        /// Splits on ':' or '-', so "AA:BB:CC:DD:EE:FF" and "AA-BB-CC-DD-EE-FF" both give six
        /// bytes. With fewer than six parts the result stays six zero bytes. Parts past the sixth
        /// are ignored, and a part that is not hex makes Convert.ToByte throw.
        /// </summary>
        private static byte[] GetBSSIDBytes(string bssid)
        {
            if (String.IsNullOrEmpty(bssid))
            {
                return new byte[0];
            }

            byte[] bssidBytes = new byte[6];

            String[] ss = bssid.Split(new char[] {':', '-'});
            if (ss.Length >= 6)
            {
                for (int i = 0; i < 6; i++)
                {
                    bssidBytes[i] = Convert.ToByte(ss[i], 16);
                }
            }

            return bssidBytes;
        }
    }
}
