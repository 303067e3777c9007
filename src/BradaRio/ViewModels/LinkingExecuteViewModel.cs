/*
 * Links the cow in CowId to the sensor in DeviceId through the module service and reports the
 * outcome in IsLinkingSucceeded and ErrorMessage. Callers set CowId and DeviceId before executing
 * LinkCowToSensor. IsLinkingSucceeded is null while a run is pending. It becomes true when the
 * service returns an AnimalModel, and false when it returns anything else or throws.
 */
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
using Splat;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace BradaRio.ViewModels
{
    public class LinkingExecuteViewModel : ReactiveObject
    {
        #region Fields

        private ReactiveCommand<Unit, Unit> _linkCowToSensor;
        private int _cowId;

        #endregion

        #region Properties

        [Reactive]
        public string Title { set; get; }
        [Reactive]
        public string Icon { set; get; }
        public int CowId
        {
            get => _cowId;
            set
            {
                _cowId = value;
            }
        }
        [Reactive]
        public int? AnimalNr { get; set; }
        [Reactive]
        public string DeviceId { get; set; }

        /// <summary>
        /// Links the cow to a sensor
        /// </summary>
        public ReactiveCommand<Unit, Unit> LinkCowToSensor
        {
            get
            {
                return _linkCowToSensor;
            }

            private set
            {
                _linkCowToSensor = value;
            }
        }

        /// <summary>
        /// Is the linkage successful to the sensor.
        /// </summary>
        [Reactive]
        public bool? IsLinkingSucceeded { get; private set; }

        /// <summary>
        /// Error message which shown to user.
        /// </summary>
        [Reactive]
        public string ErrorMessage { get; private set; }
        #endregion

        public LinkingExecuteViewModel()
        {
            this.LinkCowToSensor = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    // Resetting to null lets a bound view tell a pending run from the previous
                    // outcome.
                    IsLinkingSucceeded = null;
                    ModelBase returned;

                    // The first await resolves the service and the second awaits the link call.
                    // ConfigureAwait(false) lets the rest continue off the UI thread, so the
                    // results below are marshalled back with Observable.Start.
                    returned = await (await ModuleLocator.ModuleLocator.Service).LinkCowToSensor(_cowId, DeviceId).ConfigureAwait(false);

                    if (returned is AnimalModel result)
                    {
                        Observable.Start(() =>
                        {
                            ErrorMessage = ""; IsLinkingSucceeded = true;
                            UpdateLocalDb();
                        }, RxApp.MainThreadScheduler);
                    }
                    else
                    {
                        // Any result that is not an AnimalModel, including null, counts as failure
                        // and shows the translated LinkError text.
                        Observable.Start(() =>
                        {
                            ErrorMessage = "LinkError".Translate(); IsLinkingSucceeded = false;
                            UpdateLocalDb();
                        }, RxApp.MainThreadScheduler);
                    }

                });

            LinkCowToSensor.Subscribe(OnLinkingCompleted, OnLinkingError);
            // Exceptions from the task arrive on ThrownExceptions, not the result stream, so this
            // subscription turns a thrown error into a false IsLinkingSucceeded and a message.
            LinkCowToSensor.ThrownExceptions.Subscribe(OnLinkingError);

        }

        private void UpdateLocalDb()
        {
            // The returned task is not awaited, so the reload runs in the background.
            RxPatterns.WebserviceCall.ExecuteAndLoadAnimalsAsync(Locator.Current.GetService<IAuthorizationService>(), "MotionIndex");
        }

        private void OnLinkingCompleted(Unit a)
        {           
        }

        private void OnLinkingError(Exception exception)
        {
            IsLinkingSucceeded = false;
            switch (exception)
            {
                case ApiException apiEx:
                    {
                        ErrorMessage = apiEx.Message;
                    }
                    break;
                default:
                    {
                        ErrorMessage = exception.Message;
                    }
                    break;
            }            
        }
    }
}
