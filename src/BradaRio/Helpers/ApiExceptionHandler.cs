/*
 * Turns authentication failures from API calls into UnauthorizedAccessException. An existing one
 * posts a login request through MessagingCenter and is rethrown. A Refit ApiException with HTTP
 * 401 calls UserDialogsService.NetworkError and is replaced by a new UnauthorizedAccessException.
 * Any other exception returns without a throw.
 */
using System;
using Splat;
using Refit;
using System.Net;
using BradaRio.Helpers;
using Xamarin.Forms;

namespace BradaRio.Helpers;

public class ApiExceptionHandler: IEnableLogger
{
    public static void HandleException(Exception exception)
    {
        if (exception is UnauthorizedAccessException)
        {
            MessagingCenter.Send<object>(new object(), MessengerKeys.PleaseLogin);
            throw exception;
        }
        
        if (exception is ApiException)
        {
            ApiException apiException = (ApiException)exception;
            if (apiException.StatusCode == HttpStatusCode.Unauthorized)
            {
                UserDialogsService.NetworkError();
                throw new UnauthorizedAccessException();
            }
        }

    }
}
