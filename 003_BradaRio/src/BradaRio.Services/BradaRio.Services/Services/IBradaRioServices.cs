namespace BradaRio.Services
{
  using Refit;

  public partial interface IIBradaRioService
  {
   
  }


}
