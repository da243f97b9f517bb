using System.Security.Cryptography;
using System.Text;

namespace SELVARIA.Shared.Cryptography
{
    public static class HashAlgorithms
    {
        /// <summary>The MD5 hash of the UTF-8 text, as 32 lower-case hex digits.</summary>
        public static string GetMd5Hash(string text)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
