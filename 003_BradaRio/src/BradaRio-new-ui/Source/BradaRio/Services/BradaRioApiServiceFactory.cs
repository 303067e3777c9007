using BradaRio.Infrastructure;
using Refit;
using System.Threading.Tasks;
using BradaRio.Models;
using Polly;
using ReactiveUI;
using System.Reactive.Subjects;
using Newtonsoft.Json;
using BradaRio.Core.Data.Entities;
using System.Runtime.CompilerServices;

namespace BradaRio.Services
{
	public interface IBradaRioApiServiceFactory
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		Task<IIBradaRioService> GetInstance();
	}
}
