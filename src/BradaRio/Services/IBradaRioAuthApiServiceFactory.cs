/*
 * A Refit contract for the token endpoint and a factory for it: GetToken posts to /token with the
 * dictionary sent as a URL-encoded form, and the factory returns either the client or a token for
 * a username and password.
 */
using BradaRio.Infrastructure;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using BradaRio.Models;
using System.Runtime.CompilerServices;

namespace BradaRio.Services
{
	public interface IBradaRioAuthApiService
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[PostAttribute("/token")]
		Task<AccessTokenModel> GetToken([BodyAttribute(BodySerializationMethod.UrlEncoded)] Dictionary<string, object> data);
	}

	public interface IBradaRioAuthApiServiceFactory
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		Task<IBradaRioAuthApiService> GetInstance();
		Task<AccessTokenModel> GetBradaRioAuthApiServiceAsync(string username, string password);
	}
}
