/*
 * Sends sync requests to every OnTriggered subscriber, either on demand through Trigger or
 * automatically when the network connection comes back. Each subscriber can add tasks to the event
 * args, and both paths wait for all of them to finish.
 */
using Akavache;
using BradaRio.Core;
using BradaRio.Core.Interfaces;
using BradaRio.Migration.SQLite.Production;
using BradaRio.Models;
using BradaRio.Resources.Languages;
using BradaRio.Translations;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Data.Common;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace BradaRio.Services
{
    public class BackgroundSyncService : IBackgroundSyncService, IEnableLogger
    {
        #region Public events

        public event EventHandler<WaitUntilTasksEventArgs> OnTriggered;

        #endregion

        #region Constructors

        public BackgroundSyncService()
        {
            SetupDetectReconnectingInternet();
        }

        #endregion

        #region Public methods

        public async Task Trigger()
        {
            // Tasks is null when nobody is subscribed, and then nothing is awaited.
            var tasks = OnTriggered?.InvokeUntilExceptionAsync(this, new WaitUntilTasksEventArgs());
            if (tasks != null)
            {
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
        }

        #endregion

        #region Helpers

        private void SetupDetectReconnectingInternet()
        {
            CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;
        }

        /// <summary>
        /// Async void as an event handler, so exceptions from the awaited tasks are not returned to
        /// the connectivity plugin.
        /// </summary>
        private async void ConnectivityChanged(object sender, ConnectivityChangedEventArgs args)
        {
            // Only reconnecting triggers a sync; losing the connection is ignored.
            if (args.IsConnected)
            {
                this.Log().Info("Network is available so will try to trigger the automatic synching...");
                var tasks = OnTriggered?.InvokeUntilExceptionAsync(this, new WaitUntilTasksEventArgs());
                if (tasks != null)
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                }
            }
        }

        #endregion
    }
}
