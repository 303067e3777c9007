namespace BradaRio.Services
{
  using Refit;

  [Headers("Authorization: Bearer")]
  public partial interface IIBradaRioService
  {
   
  }


}
