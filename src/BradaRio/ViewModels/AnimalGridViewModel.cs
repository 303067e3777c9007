/*
 * Builds a grid page model with its title and icon. It fills the grid with four default
 * AnimalModel instances, added in order through an observable. The error and completion handlers
 * of that observable do nothing.
 */
using BradaRio.Models;
using BradaRio.Resx;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using System;
using System.Reactive;
using System.Collections.Generic;
using System.Reactive.Linq;
using Acr.UserDialogs;

namespace BradaRio.ViewModels
{
	public class AnimalGridViewModel : ReactiveObject
	{
		[Reactive]
		public string Title { get; set; }

		[Reactive]
		public string Icon { get; set; }

		/// <summary>
		/// Other code can replace the list through the public setter, but only this class can read
		/// it.
		/// </summary>
		public ReactiveList<AnimalModel> AnimalsGrid { set; private get; }

		public AnimalGridViewModel()
		{
			this.Title = AppResources.AnimalGrid_Title;
			this.Icon = "Icons.person_pin_circle_white.png";

			this.AnimalsGrid = new ReactiveList<AnimalModel>();

			(new List<AnimalModel>() { new AnimalModel(), new AnimalModel(), new AnimalModel(), new AnimalModel() })
				.ToObservable()
				.Subscribe(x => this.AnimalsGrid.Add(x), ex => { }, () => { });
		}
	}
}
