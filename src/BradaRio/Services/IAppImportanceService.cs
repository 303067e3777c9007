/*
 * A read-only contract that reports whether the app is in the foreground; implementations supply
 * the value, so callers can branch on it without tracking the app lifecycle themselves.
 */
using ReactiveUI.Legacy;
using Xamarin.Forms;
using ReactiveUI;
using BradaRio.Models;
using BradaRio.Services;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using BradaRio.Enums;
using System.Runtime.CompilerServices;
using PCLDebug = System.Diagnostics.Debug;

namespace BradaRio.Services
{
	internal interface IAppImportanceService
	{
		bool IsAppInForeground
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
		}
	}
}
