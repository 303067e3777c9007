/*
 * Builds the open cow filter and tests animals against it. ParseForm writes the days-in-lactation
 * limits into the filter form's JSON and hands the parsed result to the active groups view model.
 * Selects reads the window back from that view model's Filter.
 */
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

    namespace BradaRio.ViewModels
{
	public class OpenCowListViewModel : BaseGenericAnimalListViewModel
	{
		[ReactiveAttribute]
		public override string Title { get; set; }

		[ReactiveAttribute]
		public override string Icon { get; set; }

		readonly IAuthorizationService _authorizationService = Locator.Current.GetService<IAuthorizationService>();
		readonly DynamicFilteringViewModel _dynamicFilteringViewModel = new DynamicFilteringViewModel();
		readonly ActiveGroupsViewModel _activeGroupsViewModel = new ActiveGroupsViewModel();

		public OpenCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel) : base(parentViewModel)
		{
		    Title = "Open cows";
		}

		protected override void OnUpdatingList() => ParseForm(0);

		// Open cows: milking, not pregnant, with days in lactation inside the window the filter form (ParseForm) holds.
		protected override bool Selects(AnimalModel animal)
		{
			// Index 1 is the Dil Between entry that ParseForm writes second, so the order of
			// entries there matters. With the default limits [5,6], a cow at day 6 passes and one
			// at day 7 does not. If Filter is not a JObject or lacks that entry, no animal is
			// selected.
			var window = (_activeGroupsViewModel.Filter as JObject)?["filtering"]?[1]?["value"];
			return animal.IsCow && !animal.IsDry && !animal.Pregnant && window != null
				&& animal.DaysInLactation >= (double)window[0] && animal.DaysInLactation <= (double)window[1];
		}

		void ParseForm(int unit)
		{
			double openCowsMinDil;
			double openCowsMaxDil;
			// Unit 0, the one list updates use, takes the _cm limits and any other unit takes the
			// _intcm ones; 5 and 6 are used when no limits are loaded.
			if (unit == 0)
			{
				openCowsMinDil = _authorizationService?.LimitContactModel?.OpenCowsMinDil_cm ?? 5;
				openCowsMaxDil = _authorizationService?.LimitContactModel?.OpenCowsMaxDil_cm ?? 6;
			}
			else
			{
				openCowsMinDil = _authorizationService?.LimitContactModel?.OpenCowsMinDil_intcm ?? 5;
				openCowsMaxDil = _authorizationService?.LimitContactModel?.OpenCowsMaxDil_intcm ?? 6;
			}


			string sorting = "\"sorting\": [";
			sorting += $"{{ \"column\": {{ \"name\": \"RelativeNoMovementPercentageDuringLast3HoursPrecise\" }},\"type\": \"Desc\" }},";
			sorting += $"{{ \"column\": {{ \"name\": \"BullrangerLastMovement\" }},\"type\": \"Desc\" }}";
			sorting += $"]";

			string filtering = "\"filtering\":[";
			filtering += "{\"column\":{\"name\":\"OpenCows\",\"type\":\"Boolean\"},\"operator\":\"Equally\",\"value\":1},";
			filtering += "{ \"column\":{ \"name\":\"Dil\",\"type\":\"Decimal\"},";
			// Replace stops a culture that prints 5.5 as 5,5 from breaking the JSON array.
			filtering += $"\"operator\":\"Between\",\"value\":[{openCowsMinDil.ToString().Replace(',', '.')},{openCowsMaxDil.ToString().Replace(',', '.')}]}}";
			filtering += $",{{\"name\":\"Test\", \"prefix\":\"{openCowsMaxDil.ToString().Replace(',', '.')}\"}}";
			filtering += "]";

			// The quoted keys "filtering" and "sorting" in the form text are swapped for the
			// fragments built above, then the group part is appended and the whole text is parsed.
			var parsedObject = JsonConvert.DeserializeObject(_dynamicFilteringViewModel.ParsedJsonFormFilters.Replace("\"filtering\"", filtering).Replace("\"sorting\"", sorting) + _dynamicFilteringViewModel.ParsedJsonFormGroup, new JsonSerializerSettings { ContractResolver = _dynamicFilteringViewModel.JsonCamelCaseContractResolver });

			_activeGroupsViewModel.ConstructFilter(this, parsedObject);
		}
	}
}
