namespace BradaRio.Services
{
  partial class BradaRioApiService : IBradaRioApiService
  {
  }
}
