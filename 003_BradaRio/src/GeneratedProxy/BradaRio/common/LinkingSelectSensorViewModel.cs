using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Xamarin.Forms;
using Akavache;
using Refit;
using ReactiveUI;
using ReactiveUI.Legacy;
using ReactiveUI.Fody.Helpers;
using Acr.UserDialogs;
using Splat;
using BradaRio.Core;
using BradaRio.Core.Deployment;
using BradaRio.Core.Deployment.Helpers;
using BradaRio.Core.Interfaces;
using BradaRio.Core.Models;
using BradaRio.Infrastructure.Shared;
using BradaRio.Infrastructure.Shared.Interface;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Services.Exceptions;
using BradaRio.Services.Interfaces;
using BradaRio.Utilities;
using BradaRio.Common;
using BradaRio.Translations;
using BradaRio.Utilities.UI;


namespace BradaRio.ViewModels
{
    public class LinkingSelectSensorViewModel : ReactiveObject
    {
        int debounceTyping = 400;
        [ObservableAsProperty]
        public string Title { get; }
        [Reactive]
        public string Icon { get; set; }
        public int CowId { set; private get; }
        [Reactive]
        public int? AnimalNr { get; set; }
        [Reactive]
        public string SearchTerm { get; set; }
        [Reactive]
        public bool IsRefreshing { get; set; }
        [Reactive]
        public int TotalResults { get; set; }
        public ReactiveList<BradaRio.Models.LinkableDeviceDto> SearchResults { get; set; }
        private readonly ReactiveCommand<string, BradaRio.Models.LinkableDevicesDto> searchCommand;
        public global::ReactiveUI.ReactiveCommand<string, global::BradaRio.Models.LinkableDevicesDto> SearchCommand { get; }
    }
}
