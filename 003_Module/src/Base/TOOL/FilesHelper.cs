using System.IO;
using System.Security.Cryptography;
using System.Text;
using COMMON;
using UnityEngine;

namespace Base.TOOL
{
    public static class FilesHelper
    {
        /// <summary>
        /// Copies the files the app ships in StreamingAssets and later writes (the settings, the
        /// skills table) into the persistent data folder, when the user has no copy yet.
        /// </summary>
        public static void FilesCopy()
        {
            foreach (var name in new[] { SettingManager.FileName, "skills.xml" })
            {
                string source = Path.Combine(Application.streamingAssetsPath, name);
                string target = Path.Combine(Application.persistentDataPath, name);
                if (File.Exists(source) && !File.Exists(target))
                {
                    Directory.CreateDirectory(Application.persistentDataPath);
                    File.Copy(source, target);
                }
            }
        }

        /// <summary>The MD5 of the text's UTF-8 bytes as 32 lower-case hex digits.</summary>
        public static string md5(string text)
        {
            using (var hasher = MD5.Create())
            {
                return Hex(hasher.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")));
            }
        }

        /// <summary>The MD5 of the file's bytes as 32 lower-case hex digits.</summary>
        public static string md5file(string path)
        {
            using (var hasher = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return Hex(hasher.ComputeHash(stream));
            }
        }

        private static string Hex(byte[] hash)
        {
            var sb = new StringBuilder(32);
            foreach (var b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
