// Stand-in for the product's web server: decryption of the request text as the client's Encryption writes it
// (AES-256-CBC, key = SHA-256 of "SyvoRio", a random 16-byte IV ahead of the cipher text, all in Base64).
using System.Security.Cryptography;
using System.Text;

namespace SyvoRioServer
{
    public static class Crypto
    {
        static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("SyvoRio"));

        /// <summary>Base64 of (16-byte IV + cipher text) -> UTF-8 plain text.</summary>
        public static string Decrypt(string base64)
        {
            byte[] all = Convert.FromBase64String(base64.Trim());
            if (all.Length < 32) throw new FormatException("encrypted text too short");
            using var aes = Aes.Create();
            aes.Key = Key;
            byte[] iv = all.AsSpan(0, 16).ToArray();
            byte[] plain = aes.DecryptCbc(all.AsSpan(16), iv, PaddingMode.PKCS7);
            string text = Encoding.UTF8.GetString(plain);
            return text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
        }
    }
}
