using BradaRio.Data;
using BradaRio.FindMyCow.Resources;
using ReactiveUI;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using BradaRio.Models;
using KellermanSoftware.CompareNetObjects;
using BradaRio.FindMyCow.Models;
using BradaRio.Repositories;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace BradaRio.Services
{
	public interface IBackgroundSyncService
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		Task Trigger();
	}
}
