/*
 * Declares the factory contract that exposes the animal and account API clients. Also declares a
 * Refit interface for posting a single animal, and a service class that builds both clients over
 * an HttpClient it is given.
 */
namespace BradaRio.Services
{
  using System;
  using System.Net.Http;
  using System.Threading;
  using System.Threading.Tasks;
  using BradaRio.Models;
  using Refit;

  public partial interface IBradaRioApiServiceFactory
  {
    IIBradaRioService Animal { get; }
    IIAccountService Account { get; }
    Task<IIBradaRioService> GetInterface();
  }

  [Obsolete("Use IBradaRioApiServiceFactory instead")]
  public interface IBradaRioApiService
  {
    [Post("/animal")]
    Task<AnimalModel> Post(AnimalModel animal, CancellationToken cancellationToken = default);
  }

  public partial class BradaRioApiService
  {
    readonly Lazy<HttpClient> client;

    public IIBradaRioService Animal { get; private set; }
    public IIAccountService Account { get; private set; }

    #region Constructor
    /// <summary>
    /// Both Refit clients are built immediately with default Refit settings. The Lazy wrapper only
    /// holds the client that was already passed in.
    /// </summary>
    public BradaRioApiService(HttpClient client)
    {
      this.client = new Lazy<HttpClient>(() => client);

      //Refit
      Animal = RestService.For<IIBradaRioService>(client);

      Account = RestService.For<IIAccountService>(client);
    }
    #endregion
  }
}
