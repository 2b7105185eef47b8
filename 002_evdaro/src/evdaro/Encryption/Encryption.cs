using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace evdaro.Encryption
{
    /// <summary>
    /// Reads the licence key files: base64 text holding a 16-byte IV and the AES-CBC cipher text,
    /// keyed by the SHA-256 of the passphrase. A text that is not such a file throws.
    /// </summary>
    public static class Encryption
    {
        public static string Decrypt(string cipherText, string passphrase)
        {
            byte[] data = Convert.FromBase64String(cipherText.Trim());
            if (data.Length <= 16)
                throw new CryptographicException("The text is not encrypted.");
            using (var sha = SHA256.Create())
            using (var aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(passphrase ?? ""));
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                using (var stream = new CryptoStream(new MemoryStream(data, 16, data.Length - 16), decryptor, CryptoStreamMode.Read))
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }
    }
}
