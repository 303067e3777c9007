// Stand-in for Xamarin.iOS Foundation (not served here): NSObject, the main-thread loop, bundles and values, written from their callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation
{
    // The main thread: UIApplication.Main runs this loop; without it, posted actions run inline.
    static class MainLoop
    {
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static Thread _thread;
        static CancellationTokenSource _stop;

        internal static bool IsMainThread => _thread == null || _thread == Thread.CurrentThread;

        // A second Run (an app started again in the same process) first ends the running loop.
        internal static void Run(Action launch)
        {
            var previous = _thread;
            _stop?.Cancel();
            previous?.Join();
            var stop = _stop = new CancellationTokenSource();
            _thread = Thread.CurrentThread;
            launch();
            try
            {
                foreach (var action in Queue.GetConsumingEnumerable(stop.Token))
                {
                    action();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        internal static void Post(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            Queue.Add(action);
        }

        // As the system does its callbacks: on the running loop's next turn, else inline.
        internal static void PostLater(Action action)
        {
            if (_thread == null) action();
            else Queue.Add(action);
        }

        internal static void Invoke(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Queue.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }
    }

    public sealed class NSObjectFlag
    {
    }

    public class NSObject : IDisposable
    {
        readonly Dictionary<string, NSObject> _values = new Dictionary<string, NSObject>();

        public NSObject()
        {
        }

        protected NSObject(NSObjectFlag x)
        {
        }

        protected internal NSObject(IntPtr handle)
        {
        }

        public virtual void SetValueForKey(NSObject value, NSString key)
        {
            lock (_values)
            {
                _values[key.ToString()] = value;
            }
        }

        public virtual NSObject ValueForKey(NSString key)
        {
            lock (_values)
            {
                // A key that was never set gives null here. On iOS, reading an undefined key
                // raises NSUndefinedKeyException unless the class overrides ValueForUndefinedKey.
                return _values.TryGetValue(key.ToString(), out var value) ? value : null;
            }
        }

        public static NSObject FromObject(object obj) => obj switch
        {
            null => null,
            NSObject o => o,
            string s => new NSString(s),
            IConvertible c when c.GetTypeCode() >= TypeCode.Boolean && c.GetTypeCode() <= TypeCode.Decimal && c.GetTypeCode() != TypeCode.Char => new NSNumber(c),
            _ => throw new ArgumentException($"Cannot convert {obj.GetType()} to an NSObject", nameof(obj)),
        };

        public void InvokeOnMainThread(Action action) => MainLoop.Invoke(action);

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class NSString : NSObject
    {
        readonly string _value;

        public NSString(string str)
        {
            _value = str;
        }

        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is NSString other && other._value == _value;
        public override int GetHashCode() => _value?.GetHashCode() ?? 0;

        public static implicit operator string(NSString str) => str?._value;
    }

    public class NSUrl : NSObject
    {
        public NSUrl(string urlString)
        {
            AbsoluteString = urlString;
        }

        public string AbsoluteString { get; }

        public override string ToString() => AbsoluteString;
    }

    public class NSError : NSObject
    {
    }

    public class NSNumber : NSObject
    {
        readonly IConvertible _value;

        public NSNumber(int value) { _value = value; }
        public NSNumber(ushort value) { _value = value; }
        public NSNumber(bool value) { _value = value; }
        internal NSNumber(IConvertible value) { _value = value; }

        public int Int32Value => _value.ToInt32(null);

        public override string ToString() => _value.ToString(null);
    }

    public class NSSet : NSObject
    {
        /// <summary>
        /// The objects are dropped, so this set holds nothing, unlike Foundation's NSSet, which
        /// keeps them.
        /// </summary>
        public NSSet(params NSObject[] objs)
        {
        }
    }

    public class NSSet<TKey> : NSSet where TKey : NSObject
    {
        public NSSet(params TKey[] objs) : base(objs)
        {
        }
    }

    public class NSDictionary : NSObject
    {
        readonly Dictionary<NSObject, NSObject> _items = new Dictionary<NSObject, NSObject>();

        public static NSDictionary FromObjectsAndKeys(object[] objects, object[] keys)
        {
            if (objects.Length != keys.Length) throw new ArgumentException("objects and keys differ in length");
            var dictionary = new NSDictionary();
            for (var i = 0; i < keys.Length; i++) dictionary._items[FromObject(keys[i])] = FromObject(objects[i]);
            return dictionary;
        }

        public NSObject this[string key] => _items.TryGetValue(new NSString(key), out var value) ? value : null;
    }

    public class NSData : NSObject
    {
        byte[] _bytes = Array.Empty<byte>();

        public static NSData FromArray(byte[] buffer) => new NSData { _bytes = (byte[])buffer.Clone() };

        public byte[] ToArray() => (byte[])_bytes.Clone();
    }

    // Sends for real, through .NET's own HTTP stack.
    public class NSUrlSessionHandler : HttpMessageHandler
    {
        readonly HttpMessageInvoker _inner = new HttpMessageInvoker(new HttpClientHandler(), true);

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) => _inner.SendAsync(request, cancellationToken);

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    // Kept in a JSON file in the folder NSUSERDEFAULTS_DIR names (else the user's local application data).
    public class NSUserDefaults : NSObject
    {
        readonly string _path;
        readonly Dictionary<string, string> _values;
        static NSUserDefaults _standard;

        public static NSUserDefaults StandardUserDefaults
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("NSUSERDEFAULTS_DIR") ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), BundleFolder);
                return _standard?._folder == folder ? _standard : _standard = new NSUserDefaults(folder);
            }
        }

        readonly string _folder;

        NSUserDefaults(string folder)
        {
            _folder = folder;
            System.IO.Directory.CreateDirectory(folder);
            _path = System.IO.Path.Combine(folder, "NSUserDefaults.json");
            _values = System.IO.File.Exists(_path) ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(_path)) : new Dictionary<string, string>();
        }

        static string BundleFolder => NSBundle.MainBundle.BundleIdentifier ?? "Xamarin.iOS";

        public void SetString(string value, string defaultName)
        {
            // A value set here reaches the JSON file only when Synchronize runs, which
            // RemoveObject does but SetString does not. iOS saves defaults on its own.
            lock (_values) { _values[defaultName] = value; }
        }

        public string StringForKey(string defaultName)
        {
            lock (_values) { return _values.TryGetValue(defaultName, out var value) ? value : null; }
        }

        public void RemoveObject(string defaultName)
        {
            lock (_values) { _values.Remove(defaultName); }
            Synchronize();
        }

        public bool Synchronize()
        {
            lock (_values) { System.IO.File.WriteAllText(_path, System.Text.Json.JsonSerializer.Serialize(_values)); }
            return true;
        }
    }

    public class NSRegularExpression : NSObject
    {
    }

    public class NSBundle : NSObject
    {
        public static NSBundle MainBundle { get; } = new NSBundle(Assembly.GetEntryAssembly()?.GetName().Name);

        NSBundle(string identifier)
        {
            BundleIdentifier = identifier;
        }

        public string BundleIdentifier { get; }

        /// <summary>
        /// This dictionary is always empty, so every key gives null. On iOS it holds the bundle's
        /// Info.plist entries.
        /// </summary>
        public NSDictionary InfoDictionary { get; } = new NSDictionary();

        // Only the main bundle is loaded here; no other bundle exists.
        public static NSBundle FromIdentifier(string str) => str == MainBundle.BundleIdentifier ? MainBundle : null;

        // No .strings tables ship here, so the key itself is the text, as on iOS when a key is missing.
        public string LocalizedString(string key, string comment) => key;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute() { }
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, bool isWrapper) { Name = name; }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string selector) { }
        public ExportAttribute(string selector, ObjCRuntime.ArgumentSemantic semantic) { }
    }
}
