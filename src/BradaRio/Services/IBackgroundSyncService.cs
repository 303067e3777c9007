/*
 * A contract to start a background sync: Trigger returns a Task, and OnTriggered announces the
 * trigger with WaitUntilTasksEventArgs.
 */
using ReactiveUI;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using BradaRio.Models;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace BradaRio.Services
{
	public interface IBackgroundSyncService
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		Task Trigger();
		event System.EventHandler<WaitUntilTasksEventArgs> OnTriggered;
	}
}
