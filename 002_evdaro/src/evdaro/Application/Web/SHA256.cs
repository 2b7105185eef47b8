/*
 * Computes SHA-256 over a string's UTF-8 bytes and returns it either as the raw bytes or as those
 * bytes decoded as UTF-8 text. It also gives the hash of the built-in shared secret in both forms.
 * BasicAuthenticationAttribute compares the string form, and WebApiStandaloneHost Base64-encodes
 * the byte form into its header.
 */
using System.Text;

namespace evdaro.Application.Web
{
    public class SHA256
    {
        public static byte[] GetHash(string str)
        {
            var crypt = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            var bytes = Encoding.UTF8.GetBytes(str);
            bytes = crypt.ComputeHash(bytes);
            return bytes;
        }

        public static string GetHashString(string str)
        {
            var bytes = GetHash(str);
            return Encoding.UTF8.GetString(bytes);
        }

        public static byte[] GetDefaultSecretHash()
        {
            return GetHash("SHARED_SECRET_PLACEHOLDER");
        }

        public static string GetDefaultSecretHashString()
        {
            return Encoding.UTF8.GetString((GetDefaultSecretHash()));
        }
    }
}
