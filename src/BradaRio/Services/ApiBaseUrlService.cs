/*
 * Keeps the API base URL in a JSON settings file, caching the value once read and falling back to
 * a default when the file or key is absent. Writing updates the file, then the cache, then the
 * listeners of OnBaseApiUrlChanged.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BradaRio.Core.Interfaces;
using Newtonsoft.Json.Linq;

namespace BradaRio.Services
{
    // The API base URL is a setting: read from a JSON settings file ({"ApiBaseUrl": "..."}), changed by the login screen.
    public class ApiBaseUrlService : IApiBaseUrlService
    {
        private readonly string _settingsPath;
        private readonly string _defaultUrl;
        private string _url;

        public ApiBaseUrlService(string settingsPath, string defaultUrl = null)
        {
            _settingsPath = settingsPath;
            _defaultUrl = defaultUrl;
        }

        public event EventHandler OnBaseApiUrlChanged;

        public Task<string> GetBaseApiUrlAsync() => GetApiBaseUrlAsync();

        public async Task<string> GetApiBaseUrlAsync()
        {
            // The file is read only while nothing is cached; a file without the key leaves _url
            // null, so the file is parsed again on the next call.
            if (_url == null && File.Exists(_settingsPath))
                _url = (string)JObject.Parse(await File.ReadAllTextAsync(_settingsPath).ConfigureAwait(false))["ApiBaseUrl"];
            return _url ?? _defaultUrl;
        }

        public async Task SetApiBaseUrlAsync(string url)
        {
            // Other keys in an existing file are kept; only ApiBaseUrl is replaced.
            var settings = File.Exists(_settingsPath) ? JObject.Parse(await File.ReadAllTextAsync(_settingsPath).ConfigureAwait(false)) : new JObject();
            settings["ApiBaseUrl"] = url;
            Directory.CreateDirectory(Path.GetDirectoryName(_settingsPath));
            await File.WriteAllTextAsync(_settingsPath, settings.ToString()).ConfigureAwait(false);
            _url = url;
            OnBaseApiUrlChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
