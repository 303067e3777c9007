using System;
using System.Reactive;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Linq;
using BradaRio.Services;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using BradaRio.Core.Constants;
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

        public int CowId { set => cowId = value; }

        [Reactive]
        public int? AnimalNr { get; set; }
        [Reactive]
        public string DeviceId { get; set; }
        public ReactiveCommand<Unit, Unit> DelinkCow { get; private set; }
        [Reactive]
        public bool? IsDelinkingSucceeded { get; private set; }
        public string ErrorMessage { get; private set; }

        public DelinkingExecuteViewModel()
        {
            DelinkCow = ReactiveCommand.CreateFromTask(async () =>
            {
                var client = await BradaRioService.GetService();

                AnimalModel result = await client.DelinkAnimal(this.cowId).ConfigureAwait(false);
            });

            DelinkCow.ThrownExceptions.Subscribe(exception =>
            {
                this.IsDelinkingSucceeded = false;
                this.ErrorMessage = exception.Message;
            });

            DelinkCow.Subscribe(x =>
            {
                this.IsDelinkingSucceeded = true;
            });

            UpdateLocalDb();
        }
        private async void UpdateLocalDb()
        {
            var client = await BradaRioService.GetService();
            var result = await client.GetCowById(this.cowId);

            this.Title = $"Delink Cow #{result.AnimalNr}";
            this.DeviceId = result.DeviceId;
            this.AnimalNr = result.AnimalNr;
            if (result.BirthDate != null)
            {
                this.Icon = result.AnimalNr.GetGenderIcon();
            }
        }
    }
}
