using BradaRio.Enums;
using BradaRio.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using System.Linq;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// View Model associated to the on-field module "Cows"
    /// It displays all animals that are loaded in the device
    /// It allows to further filter by parameters
    /// </summary>
    public class NonSyncCowListViewModel : BaseGenericAnimalListViewModel
    {
    	/// <summary>
    	/// Lists the animals whose IsBeingSynced is false.
    	/// </summary>
    	public NonSyncCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
    		: base(parentViewModel, a => a.IsBeingSynced == false)
    	{
    	    Title = "Not synced";
    	}


        private string _title;
        [ReactiveAttribute]
		public override string Title
		{
			get => _title;
			set => this.RaiseAndSetIfChanged(ref _title, value);
		}

		private string _icon;
		[ReactiveAttribute]
		public override string Icon
		{
			get => _icon;
			set => this.RaiseAndSetIfChanged(ref _icon, value);
		}

		/// <summary>
		/// Uses the same filter as the constructor. Intensity sorts descending; every other column
		/// sorts by Internal_Number ascending.
		/// </summary>
		private void OnOrderPropertyChanged(int unit)
		{
			if (OrderProperty == OrderColumn.Intensity)
			{
				AllAnimalsReactiveOrderedList = AllAnimalsReactiveList.Where(x => x.IsBeingSynced == false).OrderByDescending(x => x.Intensity).CreateDerivedCollection(selector: x => x);
			}
			else
			{
				AllAnimalsReactiveOrderedList = AllAnimalsReactiveList.Where(x => x.IsBeingSynced == false).OrderBy(x => x.Internal_Number).CreateDerivedCollection(selector: x => x);
			}
		}
	}
}
