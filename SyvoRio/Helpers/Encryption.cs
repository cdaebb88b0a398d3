using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SyvoRio.Helpers
{
    /// <summary>
    /// Encrypts what goes on the wire to the server: AES-256-CBC, a random IV ahead of the
    /// cipher text, all in Base64.
    /// </summary>
    public static class Encryption
    {
        static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("SyvoRio"));

        public static string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                using (var ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    var data = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? ""), aes.IV);
                    ms.Write(data, 0, data.Length);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }
    }
}
