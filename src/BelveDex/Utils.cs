using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace BelveDex
{
    public static class Utils
    {
        /// <summary>
        /// The device's own identifier; it stays the same across launches and reinstalls.
        /// </summary>
        public static string GetUniqueDeviceId()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        /// <summary>
        /// The MD5 of the UTF-8 text as 32 lowercase hex digits.
        /// </summary>
        public static string md5(string text)
        {
            using (MD5 hasher = MD5.Create())
            {
                byte[] hash = hasher.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder builder = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }

                return builder.ToString();
            }
        }
    }
}
