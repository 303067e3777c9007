using ReactiveUI;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Models;
using BradaRio.Enums;
using AkavacheRx = Akavache.RxApp;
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
	}
}
