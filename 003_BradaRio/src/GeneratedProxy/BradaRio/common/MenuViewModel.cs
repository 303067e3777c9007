using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Xamarin.Forms;
using Plugin.Connectivity;
using Akavache;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Microsoft.Extensions.FileProviders;
using Splat;
using Plugin.DeviceInfo;
using Acr.UserDialogs;
using Evsanix.BarcodePicker.Unified;
using Evsanix.BarcodePicker.Unified.Abstractions;
using Evsanix.BarcodePicker.Unified.Abstractions.Enums;
using Evsanix.BarcodePicker.Unified.Abstractions.Results;
using Evsanix.BarcodePicker.Unified.Abstractions.Ui;
using BradaRio.Utilities;
using BradaRio.Core;
using BradaRio.Core.Extensions;
using BradaRio.Core.Interfaces;
using BradaRio.Core.Deployment;
using BradaRio.Core.Models;
using BradaRio.Core.Constants;
using BradaRio.Infrastructure.Shared;
using BradaRio.Infrastructure.Shared.Interface;
using BradaRio.Infrastructure.Shared.Service.Interface;
using BradaRio.Common;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Services.Exceptions;
using BradaRio.Services.Interfaces;
using BradaRio.Translations;
using BradaRio.Views;


namespace BradaRio.ViewModels
{
    public class MenuViewModel : ReactiveObject
    {
        [Reactive]
        public string SelectedCompany { set; private get; }

        public ReactiveCommand<Unit, Unit> ChangeSelectedCompany { get; private set; }
        public ReactiveCommand<Unit, Unit> LogoutCommand { get; private set; }
        ReactiveCommand<Unit, Unit> gotoAppLogs;
        ReactiveCommand<Unit, Unit> gotoSystemLogs;
    }
}
