/*
 * AppState reports Internet while connected and None otherwise.
 */
namespace BradaRio.Services
{
    public enum NetworkAccess { None, Internet }
}
