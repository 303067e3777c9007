// Stand-in for Xamarin.iOS Foundation (not served here): NSObject, the main-thread loop, bundles and values, written from their callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Foundation
{
    // The main thread: UIApplication.Main runs this loop; without it, posted actions run inline.
    static class MainLoop
    {
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static Thread _thread;

        internal static bool IsMainThread => _thread == null || _thread == Thread.CurrentThread;

        internal static void Run(Action launch)
        {
            _thread = Thread.CurrentThread;
            launch();
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                action();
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
        public static readonly NSObjectFlag Empty = null;
    }

    public class NSObject : IDisposable
    {
        static long _lastHandle;
        readonly Dictionary<string, NSObject> _values = new Dictionary<string, NSObject>();

        public NSObject()
        {
            Handle = new IntPtr(Interlocked.Increment(ref _lastHandle));
        }

        protected NSObject(NSObjectFlag x) : this()
        {
        }

        protected internal NSObject(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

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
                return _values.TryGetValue(key.ToString(), out var value) ? value : null;
            }
        }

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
    }

    public class NSNumber : NSObject
    {
        readonly IConvertible _value;

        public NSNumber(int value) { _value = value; }
        public NSNumber(ushort value) { _value = value; }
        public NSNumber(bool value) { _value = value; }

        public int Int32Value => _value.ToInt32(null);
        public uint UInt32Value => _value.ToUInt32(null);
        public bool BoolValue => _value.ToBoolean(null);

        public override string ToString() => _value.ToString(null);
    }

    public class NSSet : NSObject
    {
        readonly NSObject[] _objects;

        public NSSet(params NSObject[] objs)
        {
            _objects = objs.Distinct().ToArray();
        }
    }

    public class NSDictionary : NSObject
    {
        internal readonly Dictionary<string, NSObject> Items = new Dictionary<string, NSObject>();

        public NSObject this[string key] => Items.TryGetValue(key, out var value) ? value : null;
    }

    public class NSData : NSObject
    {
    }

    // Kept in a JSON file in the folder NSUSERDEFAULTS_DIR names (else the user's local application data).
    public class NSUserDefaults : NSObject
    {
        readonly string _path;
        readonly Dictionary<string, string> _values;

        public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults();

        NSUserDefaults()
        {
            var folder = Environment.GetEnvironmentVariable("NSUSERDEFAULTS_DIR") ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), BundleFolder);
            System.IO.Directory.CreateDirectory(folder);
            _path = System.IO.Path.Combine(folder, "NSUserDefaults.json");
            _values = System.IO.File.Exists(_path) ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(_path)) : new Dictionary<string, string>();
        }

        static string BundleFolder => NSBundle.MainBundle.BundleIdentifier ?? "Xamarin.iOS";

        public void SetString(string value, string defaultName)
        {
            lock (_values) { _values[defaultName] = value; }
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
        public RegisterAttribute(string name, bool isWrapper) { Name = name; IsWrapper = isWrapper; }

        public string Name { get; }
        public bool IsWrapper { get; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string selector) { Selector = selector; }
        public ExportAttribute(string selector, ObjCRuntime.ArgumentSemantic semantic) { Selector = selector; ArgumentSemantic = semantic; }

        public string Selector { get; }
        public ObjCRuntime.ArgumentSemantic ArgumentSemantic { get; }
    }
}
