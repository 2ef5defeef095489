using System;

namespace BRIREREL.Foundations
{
    public static class BRIRERELCommonAlgorithm
    {
        private static readonly byte[] kSimpleKey = { 0x42, 0x52, 0x49, 0x52, 0x45, 0x52, 0x45, 0x4C };

        public static string Base64Encode(byte[] data) { return Convert.ToBase64String(data); }

        public static byte[] Base64Decode(string text) { return Convert.FromBase64String(text); }

        /// <summary>The light scrambling of the robot's broadcasts and pairing codes: each byte is
        /// XORed with a repeating key and its position. Decrypt undoes Encrypt.</summary>
        public static byte[] SimpleEncrypt(byte[] data)
        {
            var result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ kSimpleKey[i % kSimpleKey.Length] ^ (byte)i);
            }
            return result;
        }

        public static byte[] SimpleDecrypt(byte[] data) { return SimpleEncrypt(data); }
    }
}
