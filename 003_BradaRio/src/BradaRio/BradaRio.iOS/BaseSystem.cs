using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

using BradaRio.Core;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;

using Akavache;

using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Configuration;

using NControl.Controls;

using Newtonsoft.Json;

using OxyPlot;

using Plugin.Connectivity;

using Refit;

using Splat;

using ReactiveUI;
using ReactiveUI.Legacy;

using Polly;

using BradaRio.Translations;

namespace BradaRio
{
    public class BaseSystem : IEnableLogger
    {
        private static BaseSystem _instance;
        public static BaseSystem Instance
        {
            get { return _instance ??= new BaseSystem(); }
        }

        bool _initialized;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BaseSystem()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Init()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs args)
        {
        }
    }
}
