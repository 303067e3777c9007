using System;
using System.Reactive.Linq;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Akavache;

namespace BradaRio.Services
{
    // Encrypts the values the app keeps in BlobCache.Secure (AES-GCM, key kept in the user account cache).
    public class ProtectedCache
    {
        public static ProtectedCache Instance { get; } = new ProtectedCache();

        private readonly Lazy<byte[]> _key = new Lazy<byte[]>(() =>
            BlobCache.UserAccount.GetOrFetchObject("ProtectedCacheKey", () => Task.FromResult(RandomNumberGenerator.GetBytes(32))).Wait());

        public string EncryptString(string value)
        {
            var plain = Encoding.UTF8.GetBytes(value);
            var data = new byte[12 + 16 + plain.Length];
            RandomNumberGenerator.Fill(data.AsSpan(0, 12));
            using (var aes = new AesGcm(_key.Value, 16))
            {
                aes.Encrypt(data.AsSpan(0, 12), plain, data.AsSpan(28), data.AsSpan(12, 16));
            }
            return Convert.ToBase64String(data);
        }

        public string DecryptString(string value)
        {
            try
            {
                var data = Convert.FromBase64String(value);
                var plain = new byte[data.Length - 28];
                using (var aes = new AesGcm(_key.Value, 16))
                {
                    aes.Decrypt(data.AsSpan(0, 12), data.AsSpan(28), data.AsSpan(12, 16), plain);
                }
                return Encoding.UTF8.GetString(plain);
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException || ex is OverflowException || ex is ArgumentException)
            {
                throw new AuthenticationException("The protected value cannot be read.", ex);
            }
        }
    }
}
