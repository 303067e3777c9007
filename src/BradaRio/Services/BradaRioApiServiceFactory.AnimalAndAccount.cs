/*
 * Builds Refit clients for the animal and account APIs over one HttpClient that carries the
 * authorization service's bearer token. Each client is created on the first access to its property
 * and reused after that.
 */
namespace BradaRio.Services
{
	using System;
	using System.Net.Http;
	using System.Threading;
	using System.Threading.Tasks;
	using Refit;

  public partial class BradaRioApiServiceFactory
	{
	  readonly IAuthorizationService AuthorizationService;
	  readonly Lazy<IIBradaRioService> _lazyAnimal;
	  readonly Lazy<IIAccountService> _lazyAccount;

		public IIBradaRioService Animal => _lazyAnimal.Value;
		public IIAccountService Account => _lazyAccount.Value;

    #region Constructor
    public BradaRioApiServiceFactory(
      IAuthorizationService authorizationService)
    {
      if (authorizationService == null)
        throw new ArgumentNullException("authorizationService");
			
      AuthorizationService = authorizationService;
			// Both lazily created clients share this instance, so its three-minute timeout and its
			// headers apply to every call.
			var client = new HttpClient(GetHttpMessageHandler())
	    {
		    Timeout = TimeSpan.FromMinutes(3)
	    };
			// The token is read only once, here, so this client never sees a later change to
			// BearerToken.
			client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", AuthorizationService.BearerToken);

	    _lazyAnimal = new Lazy<IIBradaRioService>(() => RestService.For<IIBradaRioService>(client, RefitSettings));
	    _lazyAccount = new Lazy<IIAccountService>(() => RestService.For<IIAccountService>(client, RefitSettings));
    }
    #endregion

    public Task<IIBradaRioService> GetInterface()
    {
      return GetCurrentAPIServiceAsync();
    }
  }
}
