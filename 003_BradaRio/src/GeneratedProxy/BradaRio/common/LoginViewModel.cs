using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Plugin.Connectivity.Abstractions;
using Splat;
using Akavache;
using BradaRio.Core;
using BradaRio.Core.Interfaces;
using BradaRio.Core.Models;
using BradaRio.Infrastructure.Shared;
using BradaRio.Infrastructure.Shared.Interface;
using BradaRio.Common;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Services.Interfaces;
using BradaRio.Services.Exceptions;
using BradaRio.Utilities;


namespace BradaRio.ViewModels
{
    public sealed class LoginViewModel : ReactiveObject
    {
        private string _urlWarning;
        static LoginViewModel designInstance;
        private IApiBaseUrlService _baseApiService;
        private readonly ReactiveCommand<Unit, Unit> loadPreviousCredentials;
        private readonly ReactiveCommand<Unit, Unit> login;
        private readonly ReactiveCommand<string, Unit> changeApiUrl;
        public static BradaRio.ViewModels.LoginViewModel DesignInstance { get => designInstance; set => designInstance = value; }
        [Reactive]
        public string Title { get; set; }
        [Reactive]
        public string Username { get; set; }
        [Reactive]
        public string Password { get; set; }
        public bool ShowUrlWarning { get; }
        public string UrlWarning { get => _urlWarning; set => _urlWarning = value; }
        public ReactiveCommand<Unit, Unit> LoadPreviousCredentials { get; }
        public ReactiveCommand<Unit, Unit> Login { get; }
        public ReactiveCommand<string, Unit> ChangeApiUrl { get; }
    }
}
