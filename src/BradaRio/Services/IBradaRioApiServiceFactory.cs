/*
 * A partial factory contract for the main API client: it hands out IIBradaRioService instances,
 * resets them and passes a company identifier through SelectCompany.
 */
using BradaRio.Infrastructure;
using Refit;
using System.Threading.Tasks;
using BradaRio.Models;
using Polly;
using ReactiveUI;
using System.Reactive.Subjects;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace BradaRio.Services
{
	public partial interface IBradaRioApiServiceFactory
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		Task<IIBradaRioService> GetInstance();
		Task<IIBradaRioService> GetServiceAsync();
		Task Reset();
		Task SelectCompany(string companyId);
	}
}
