/*
 * A contract for login state: callers log in and out, choose or drop a company, and obtain a valid
 * access token, while events report each of these transitions. IsLoadedTask exposes a Task<bool>
 * that callers can await, and the credential and company properties are read-only to callers.
 * AuthenticationHolder bundles the result of an authentication check into one immutable value.
 */
using BradaRio.Models;
using System.Threading.Tasks;
using System.Reactive.Linq;
using BradaRio.Utilities;
using ReactiveUI;
using Xamarin.Forms;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace BradaRio.Services
{
	public interface IAuthenticationService
	{
		Task<bool> IsLoadedTask
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
		}

		bool IsLoggedIn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
		}

		bool IsCompanySelected
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
		}

		CompanyModel CurrentCompany
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
		}

		string CurrentUsername
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
		}

		string CurrentPassword
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		Task<string> Login(string username, string password);
		/// <summary>
		/// Logout and DeselectCompany take an optional force flag that defaults to false; its
		/// effect is decided by the implementation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		Task Logout(bool force = false);
		[MethodImpl(MethodImplOptions.NoInlining)]
		Task DeselectCompany(bool force = false);
		[MethodImpl(MethodImplOptions.NoInlining)]
		Task SelectCompany(CompanyModel company);
		[MethodImpl(MethodImplOptions.NoInlining)]
		Task<string> GetValidAccessToken();
		Task<bool> IsAuthenticated();
		Task<AuthenticationHolder> GetAuthenticationHolderAsync();
		Task SynchronizeAsync();
		event System.EventHandler OnLoggedIn;
		event System.EventHandler OnLoggedOut;
		/// <summary>
		/// OnDeselectingCompany passes WaitUntilTasksEventArgs, the same argument type as
		/// IBackgroundSyncService.OnTriggered, and has a matching cancelled event.
		/// </summary>
		event System.EventHandler<WaitUntilTasksEventArgs> OnDeselectingCompany;
		event System.EventHandler OnDeselectingCompanyCancelled;
		event System.EventHandler OnSelectedCompany;
	}

	/// <summary>
	/// All three values are set once in the constructor and exposed through get-only properties;
	/// SelectedCompany is a string, so it can be null.
	/// </summary>
	public class AuthenticationHolder
	{
		public AuthenticationHolder(bool isAuthenticated, string selectedCompany, bool isAuthorizedForSyncActions)
		{
			IsAuthenticated = isAuthenticated;
			SelectedCompany = selectedCompany;
			IsAuthorizedForSyncActions = isAuthorizedForSyncActions;
		}

		public bool IsAuthenticated { get; }
		public string SelectedCompany { get; }
		public bool IsAuthorizedForSyncActions { get; }
	}
}
