using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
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
        public string Title { set; private get; }
        [Reactive]
        public string Icon { set; private get; }
        public int CowId
        {
            set
            {
                _cowId = value;
            }
        }
        [Reactive]
        public int? AnimalNr { private get; set; }
        [Reactive]
        public string DeviceId { private get; set; }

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
        public string ErrorMessage { get; private set; }
        #endregion

        public LinkingExecuteViewModel()
        {
            this.LinkCowToSensor = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    IsLinkingSucceeded = null;
                    ModelBase returned;

                    var parameters = (coreBradaRioService as BradaRio.Services.BradaRioService)?.JSONRepresentation(
                    MessageTypes.CowUpdate,
                    new CowSingleUpdateParameters()
                    {
                        Animal_Nr = AnimalNr ?? 0,
                        CowId = _cowId,
                        LabelId = DeviceId,
                    });

                    returned = await coreBradaRioService.UpdateCow(_cowId, parameters).ConfigureAwait(false);

                    if (returned is AnimalModel result)
                    {
                        Evsanix.Start(() =>
                        {
                            ErrorMessage = ""; IsLinkingSucceeded = true;
                            UpdateLocalDb();
                        }, RxApp.MainThreadScheduler);
                    }
                    else
                    {
                        Evsanix.Start(() =>
                        {
                            ErrorMessage = "LinkError".Translate(); IsLinkingSucceeded = false;
                            UpdateLocalDb();
                        }, RxApp.MainThreadScheduler);
                    }

                });

            LinkCowToSensor.Subscribe(OnLinkingCompleted, OnLinkingError);

        }

        private void UpdateLocalDb()
        {
            appDataService.RequestAnimals();
        }

        private void OnLinkingCompleted(Unit a)
        {           
        }

        private void OnLinkingError(Exception exception)
        {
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
