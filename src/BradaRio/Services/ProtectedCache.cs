/*
 * Encrypts and decrypts strings with AES-GCM under a 32-byte key. The key is loaded lazily on
 * first use from the keychain; failing that, it is moved there from the user account cache or
 * newly generated. Ciphertext is Base64 of a 12-byte nonce, the 16-byte tag and the encrypted
 * bytes. Malformed or altered input surfaces as AuthenticationException.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using Akavache;
using Foundation;
using Security;

namespace BradaRio.Services
{
    // Encrypts the values the app keeps in BlobCache.Secure (AES-GCM, key kept in the device's keychain).
    public class ProtectedCache
    {
        public static ProtectedCache Instance { get; } = new ProtectedCache();

        private readonly Lazy<byte[]> _key = new Lazy<byte[]>(() =>
        {
            var query = new SecRecord(SecKind.GenericPassword) { Service = "BradaRio", Account = "ProtectedCacheKey" };
            var stored = SecKeyChain.QueryAsRecord(query, out var status);
            // The keychain copy wins; the cache is consulted only when the keychain has no entry.
            if (status == SecStatusCode.Success) return stored.ValueData.ToArray();
            // A key the user account cache still holds moves to the keychain, so the values it protects stay readable.
            var key = BlobCache.UserAccount.GetObject<byte[]>("ProtectedCacheKey").Catch<byte[], KeyNotFoundException>(_ => Observable.Return(RandomNumberGenerator.GetBytes(32))).Wait();
            SecKeyChain.Add(new SecRecord(SecKind.GenericPassword) { Service = query.Service, Account = query.Account, ValueData = NSData.FromArray(key), Accessible = SecAccessible.AfterFirstUnlockThisDeviceOnly });
            BlobCache.UserAccount.Invalidate("ProtectedCacheKey").Wait();
            return key;
        });

        public string EncryptString(string value)
        {
            var plain = Encoding.UTF8.GetBytes(value);
            // Example: a 3-byte value gives 12 + 16 + 3 = 31 bytes, which is 44 Base64 characters.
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
                // Input shorter than 28 bytes gives a negative length, which throws and is
                // rewrapped below.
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
