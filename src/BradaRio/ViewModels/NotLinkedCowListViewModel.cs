/*
 * Supplies the "Not linked" tab of the module carousel. It passes the parent view model and a
 * predicate that accepts animals whose DeviceIdentifier is null or empty to
 * BaseAnimalListViewModel. It overrides the title, icon, four list field types and alert type as
 * properties that notify on change. A private method rebuilds the ordered list using that same
 * test.
 */
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using System.Linq;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
	/// <summary>
	/// View Model associated to the on-field module "identify"
	/// It only displays animals that has a tag number associated and doesn't have a qrcode associated
	/// It allows to further filter by parameters
	/// </summary>
	public class NotLinkedCowListViewModel : BaseAnimalListViewModel
	{
		/// <summary>
		/// Animals with a non-empty DeviceIdentifier are left out, and an empty string counts the
		/// same as null.
		/// </summary>
		public NotLinkedCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
			: base(parentViewModel, a => string.IsNullOrEmpty(a.DeviceIdentifier))
		{
		    Title = "Not linked";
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

		#region Fields

		/// <summary>
		/// Setters are protected, so only this class or a subclass can change which field a column
		/// shows; a change notification is raised only when the value actually differs.
		/// </summary>
		private AnimalListFieldType _firstField;
		public override AnimalListFieldType FirstField
		{
			get => _firstField;
			protected set => this.RaiseAndSetIfChanged(ref _firstField, value);
		}

		private AnimalListFieldType _secondField;
		public override AnimalListFieldType SecondField
		{
			get => _secondField;
			protected set => this.RaiseAndSetIfChanged(ref _secondField, value);
		}

		private AnimalListFieldType _thirdField;
		public override AnimalListFieldType ThirdField
		{
			get => _thirdField;
			protected set => this.RaiseAndSetIfChanged(ref _thirdField, value);
		}

		private AnimalListFieldType _fourthField;
		public override AnimalListFieldType FourthField
		{
			get => _fourthField;
			protected set => this.RaiseAndSetIfChanged(ref _fourthField, value);
		}

		#endregion

		private AlertType _alertType;
		public override AlertType AlertType
		{
			get => _alertType;
			protected set => this.RaiseAndSetIfChanged(ref _alertType, value);

		}

		/// <summary>
		/// Filters with the same DeviceIdentifier test given to the base constructor, then sorts.
		/// With Intensity it sorts high to low, so 3, 7, 5 becomes 7, 5, 3; otherwise it sorts by
		/// Internal_Number ascending. The result replaces the ordered list rather than reordering
		/// it in place.
		/// </summary>
		private void OnOrderPropertyChanged(int unit)
		{
			if (OrderProperty == OrderColumn.Intensity)
			{
				AllAnimalsReactiveOrderedList = AllAnimalsReactiveList.Where(x => string.IsNullOrEmpty(x.DeviceIdentifier)).OrderByDescending(x => x.Intensity).CreateDerivedCollection(selector: x => x);
			}
			else
			{
				AllAnimalsReactiveOrderedList = AllAnimalsReactiveList.Where(x => string.IsNullOrEmpty(x.DeviceIdentifier)).OrderBy(x => x.Internal_Number).CreateDerivedCollection(selector: x => x);
			}
		}
	}
}
