using System;
using System.Text;

namespace UtilityUC
{
    public class Utility
    {
        public static string CalculateHash(string text) //MD5 текста: одинаков в каждом запуске и на каждой машине
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // Lowercase hex with dashes removed is always 32 characters, e.g. it matches
                // ^[0-9a-f]{32}$.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
