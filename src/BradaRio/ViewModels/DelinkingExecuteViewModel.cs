/*
 * Drives a page that removes the link from one animal's device. Setting CowId stores the id and
 * starts an asynchronous load of the animal's number, device identifier, title and icon. DelinkCow
 * calls the API with the stored id. On success it sets IsDelinkingSucceeded to true and reloads
 * the animal so the shown device identifier is current. On failure it sets the flag to false and
 * shows the exception message. CowId must be set before DelinkCow runs, because the command reads
 * the field.
 */
using System;
using System.Reactive;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Linq;
using BradaRio.Services;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using Splat;
using BradaRio.Extensions;
using BradaRio.Models;
using Akavache;
using DelinkingType = BradaRio.Enums.DelinkingType;

namespace BradaRio.ViewModels
{
    public class DelinkingExecuteViewModel : ReactiveObject
    {
        private int cowId;

        [Reactive]
        public string Title { get; set; }
        [Reactive]
        public string Icon { get; set; }

        /// <summary>
        /// Write-only. Every assignment, even of the same value, starts another load.
        /// </summary>
        public int CowId { set { cowId = value; LoadAnimal(); } }

        [Reactive]
        public int? AnimalNr { get; set; }
        [Reactive]
        public string DeviceId { get; set; }
        public ReactiveCommand<Unit, Unit> DelinkCow { get; private set; }
        /// <summary>
        /// Stays null until the first outcome of DelinkCow, so the view can tell "not tried" apart
        /// from success or failure.
        /// </summary>
        [Reactive]
        public bool? IsDelinkingSucceeded { get; private set; }
        [Reactive]
        public string ErrorMessage { get; private set; }

        public DelinkingExecuteViewModel()
        {
            DelinkCow = ReactiveCommand.CreateFromTask(async () =>
            {
                var client = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance();

                await client.DelinkCow(this.cowId).ConfigureAwait(false);
            });

            DelinkCow.ThrownExceptions.Subscribe(exception =>
            {
                this.IsDelinkingSucceeded = false;
                this.ErrorMessage = exception.Message;
            });

            DelinkCow.Subscribe(x =>
            {
                this.IsDelinkingSucceeded = true;
                LoadAnimal();
            });
        }
        /// <summary>
        /// Runs fire-and-forget. A failed fetch only sets ErrorMessage and returns, so Title,
        /// DeviceId, AnimalNr and Icon keep their previous values.
        /// </summary>
        private async void LoadAnimal()
        {
            AnimalModel result;
            try
            {
                var client = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance();
                result = await client.GetAnimal(this.cowId);
            }
            catch (Exception exception)
            {
                this.ErrorMessage = exception.Message;
                return;
            }

            this.Title = $"Delink Cow #{result.AnimalNr}";
            this.DeviceId = result.DeviceIdentifier;
            this.AnimalNr = result.AnimalNr;
            // The icon comes from IsCow but is set only when a birth date is known. Otherwise Icon
            // keeps whatever it held before.
            if (result.BirthDate != null)
            {
                this.Icon = result.IsCow.GetGenderIcon();
            }
        }
    }
}
