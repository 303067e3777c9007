// Stand-in for Xamarin.iOS Security (not served here): the device's keychain, generic passwords only, written from their callers.
// The items sit in Keychain.json in the folder NSUserDefaults uses (NSUSERDEFAULTS_DIR), apart from the app's data and caches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Foundation;

namespace Security
{
    public enum SecKind { GenericPassword }

    public enum SecStatusCode { Success = 0, DuplicateItem = -25299, ItemNotFound = -25300 }

    public enum SecAccessible { WhenUnlocked, AfterFirstUnlock, AfterFirstUnlockThisDeviceOnly }

    public class SecRecord
    {
        public SecRecord(SecKind secKind) { }

        public string Service { get; set; }
        public string Account { get; set; }
        public NSData ValueData { get; set; }
        public SecAccessible Accessible { get; set; }
    }

    public static class SecKeyChain
    {
        static readonly object Gate = new object();

        /// <summary>
        /// Items are kept in a plain JSON file keyed by service and account, and Accessible is
        /// never read; the iOS keychain stores items encrypted and applies the accessibility level
        /// when an item is read.
        /// </summary>
        static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("NSUSERDEFAULTS_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), NSBundle.MainBundle.BundleIdentifier ?? "Xamarin.iOS"), "Keychain.json");

        static Dictionary<string, byte[]> Items() => File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, byte[]>>(File.ReadAllText(FilePath)) : new Dictionary<string, byte[]>();

        public static SecRecord QueryAsRecord(SecRecord query, out SecStatusCode result)
        {
            lock (Gate)
            {
                var found = Items().TryGetValue(query.Service + "/" + query.Account, out var value);
                result = found ? SecStatusCode.Success : SecStatusCode.ItemNotFound;
                return found ? new SecRecord(SecKind.GenericPassword) { Service = query.Service, Account = query.Account, ValueData = NSData.FromArray(value) } : null;
            }
        }

        public static SecStatusCode Add(SecRecord record)
        {
            lock (Gate)
            {
                var items = Items();
                if (!items.TryAdd(record.Service + "/" + record.Account, record.ValueData.ToArray())) return SecStatusCode.DuplicateItem;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(items));
                return SecStatusCode.Success;
            }
        }
    }
}
