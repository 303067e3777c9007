/*
 * Posts an animal by building a Refit client over client.Value on every call.
 */
using System.Threading;
using System.Threading.Tasks;
using BradaRio.Models;
using Refit;

namespace BradaRio.Services
{
    public partial class BradaRioApiService
    {
        public Task<AnimalModel> Post(AnimalModel animal, CancellationToken cancellationToken = default)
        {
            return RestService.For<IBradaRioApiService>(client.Value).Post(animal, cancellationToken);
        }
    }
}
