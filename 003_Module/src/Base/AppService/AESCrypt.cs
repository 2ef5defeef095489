/*
 * Encrypts and decrypts UTF-8 strings with AES-128 in CBC mode with PKCS7 padding, and writes the
 * ciphertext as uppercase hex or Base64. Both directions build the cipher the same way, so a
 * string encrypted with a given key, IV and format decrypts only with that same key, IV and
 * format. The IV string must encode to exactly 16 UTF-8 bytes, or assigning it throws. Decryption
 * catches every failure, logs it through Unity and returns an empty string, while encryption lets
 * exceptions reach the caller.
 */
namespace Base.AppService
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    using UnityEngine;

    public class AESCrypt
    {

        public static string encryptAES(string text, string key, string iv, bool toHexCode)
        {
            RijndaelManaged rCrypto = new RijndaelManaged();
            rCrypto.Mode = CipherMode.CBC;
            rCrypto.Padding = PaddingMode.PKCS7;
            rCrypto.KeySize = 128;
            rCrypto.BlockSize = 128;
            // The key is cut or padded to 16 bytes. For example, "abc" becomes its three UTF-8
            // bytes followed by 13 zero bytes, and a 20-byte key keeps only its first 16 bytes.
            byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes(key);
            byte[] keyBytes = new byte[16];
            int len = pwdBytes.Length;
            if (len > keyBytes.Length)
            {
                len = keyBytes.Length;
            }
            System.Array.Copy(pwdBytes, keyBytes, len);
            rCrypto.Key = keyBytes;
            // BlockSize is 128 bits, so this needs 16 bytes. Here it sits outside any try, so a
            // wrong length throws straight to the caller.
            rCrypto.IV = Encoding.UTF8.GetBytes(iv);
            ICryptoTransform transform = rCrypto.CreateEncryptor();
            byte[] textBytes = Encoding.UTF8.GetBytes(text);
            // PKCS7 pads the output up to the next multiple of 16 bytes. A 5-byte text gives 16
            // bytes, and a 16-byte text gives 32 bytes.
            byte[] dstBytes = transform.TransformFinalBlock(textBytes, 0, textBytes.Length);
            string output = null;
            if (toHexCode)
            {
                output = hexStringFromData(dstBytes);
            }
            else
            {
                output = Convert.ToBase64String(dstBytes);
            }
            return output;
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, so {0x0A, 0xFF} becomes "0AFF". Null data
        /// gives "".
        /// </summary>
        private static string hexStringFromData(byte[] data)
        {
            String text = "";
            if (data != null)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    text += (data[i].ToString("X2"));
                }
            }
            return text;
        }

        /// <summary>
        /// Reads the string two characters at a time, so "0AFF" gives {0x0A, 0xFF}. An odd-length
        /// string throws on its last pair, and so does a non-hex character.
        /// </summary>
        private static byte[] dataFromHexString(String hex)
        {
            int len = hex.Length;
            byte[] data = new byte[len / 2];
            for (int i = 0; i < len; i += 2)
            {
                data[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return data;
        }

        public static string decryptAES(string text, string key, string iv, bool fromHexCode)
        {
            RijndaelManaged rCrypto = new RijndaelManaged();
            rCrypto.Mode = CipherMode.CBC;
            rCrypto.Padding = PaddingMode.PKCS7;
            rCrypto.KeySize = 128;
            rCrypto.BlockSize = 128;
            byte[] textByte;
            string output = "";
            // Everything that can fail, including bad hex or Base64, a wrong IV length and a
            // padding mismatch from a wrong key, is inside this try. An empty result therefore
            // means either an empty plaintext or a failure.
            try
            {
                if (fromHexCode)
                {
                    textByte = dataFromHexString(text);
                }
                else
                {
                    textByte = Convert.FromBase64String(text);
                }
                byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes(key);
                byte[] keyBytes = new byte[16];
                int len = pwdBytes.Length;
                if (len > keyBytes.Length)
                {
                    len = keyBytes.Length;
                }
                System.Array.Copy(pwdBytes, keyBytes, len);
                rCrypto.Key = keyBytes;
                rCrypto.IV = Encoding.UTF8.GetBytes(iv);
                ICryptoTransform transform = rCrypto.CreateDecryptor();
                byte[] dstBytes = transform.TransformFinalBlock(textByte, 0, textByte.Length);
                output = System.Text.Encoding.UTF8.GetString(dstBytes);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("AESDecrypt Failed : " + e.ToString());
                output = "";
            }
            return output;

        }
    }
}
