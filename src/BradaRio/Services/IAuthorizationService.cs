/*
 * A contract for the current user's rights: permission and module checks, role flags, the bearer
 * token and derived models. The small classes beside it are immutable snapshots built from a
 * company, a settings list or a module check, so each reflects state only as it was when it was
 * constructed.
 */
using ReactiveUI;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Models;
using BradaRio.Enums;
using System.Runtime.CompilerServices;

namespace BradaRio.Services
{
	public interface IAuthorizationService
	{
		Task<bool> IsLoadedTask
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
		}

		SecurityPageModel CurrentSecurity
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		Task UpdateSecurity(SecurityPageModel securityModel);
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool HasPermission(Permissions permission);
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool HasModule(Modules module);
		Task Logout();
		bool IsPaid { get; }
		bool IsLoggedInShepherd { get; }
		bool IsLoggedInCompanyAdmin { get; }
		bool IsLoggedInSuperUser { get; }
		AuthenticatedUserModel AuthenticatedUser { get; }
		AppModuleEnableStatusModel AppModuleEnableStatus { get; }
		string BearerToken { get; }
		LimitContactModel LimitContactModel { get; }
	}

	public class AuthenticatedUserModel
	{
		public AuthenticatedUserModel(string userName, CompanyModel company)
		{
			UserName = userName;
			SelectedCompany = new AuthenticatedCompany(company);
			// SelectedFarm refers to the same AuthenticatedCompany instance as SelectedCompany, so
			// the two always agree.
			SelectedFarm = SelectedCompany;
		}

		public string UserName { get; }
		public AuthenticatedCompany SelectedCompany { get; }
		public AuthenticatedCompany SelectedFarm { get; }

		// The app's companies are farms: one name for both.
		public class AuthenticatedCompany
		{
			public AuthenticatedCompany(CompanyModel company) => Company = company;
			public CompanyModel Company { get; }
			/// <summary>
			/// With a null company both name properties return null instead of throwing, through
			/// the null-conditional access.
			/// </summary>
			public string CompanyName => Company?.Name;
			public string FarmName => Company?.Name;
		}
	}

	// The company's open-cow window (days in lactation) from its farm parameters, as the last sync stored them.
	public class LimitContactModel
	{
		public LimitContactModel(System.Collections.Generic.IList<BradaRio.Models.Setting> settings)
		{
			// Each value is found by its setting Type string and stored in both properties of its
			// pair, so the pairs are always equal; a missing entry gives null and duplicates
			// resolve to the first match. For example, a list with OpenCowsMinDil 60 and no
			// OpenCowsMaxDil yields 60, 60, null and null.
			OpenCowsMinDil_cm = OpenCowsMinDil_intcm = settings.FirstOrDefault(s => s.Type == "OpenCowsMinDil")?.Value;
			OpenCowsMaxDil_cm = OpenCowsMaxDil_intcm = settings.FirstOrDefault(s => s.Type == "OpenCowsMaxDil")?.Value;
		}

		public double? OpenCowsMinDil_cm { get; }
		public double? OpenCowsMaxDil_cm { get; }
		public double? OpenCowsMinDil_intcm { get; }
		public double? OpenCowsMaxDil_intcm { get; }
	}

	public class AppModuleEnableStatusModel
	{
		public AppModuleEnableStatusModel(System.Func<Modules, bool> hasModule)
		{
			// hasModule is called exactly three times, once per module in this order, and its
			// answers are stored, so later rights changes are not reflected.
			Fertility = new ModuleStatus(hasModule(Modules.Vruchtbaarheid));
			HealthIndex = new ModuleStatus(hasModule(Modules.Gezondheid));
			Nutrition = new ModuleStatus(hasModule(Modules.Voeding));
		}

		public ModuleStatus Fertility { get; }
		public ModuleStatus HealthIndex { get; }
		public ModuleStatus Nutrition { get; }

		public class ModuleStatus
		{
			public ModuleStatus(bool isEnabled) => IsEnabled = isEnabled;
			public bool IsEnabled { get; }
		}
	}
}
