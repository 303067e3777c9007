using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BradaRio.Core.Interfaces;
using BradaRio.Services;
using Newtonsoft.Json;
using Splat;

namespace BradaRio.Models
{
    public class SecurityPageModel
    {
        public List<string> Permissions { get; set; }
        public List<string> Modules { get; set; }
        public bool IsPaid { get; set; }

        // The server the page was fetched from.
        public string ApiURL { get; set; }

        // The app's initials, e.g. "BR" for BradaRio.
        public string AppNameAbbreviated => new string(typeof(SecurityPageModel).Assembly.GetName().Name.Where(char.IsUpper).ToArray());

        /// <summary>
        /// One factory shared by all callers.
        /// </summary>
        public static SecurityPageFactory Factory { get; } = new SecurityPageFactory();
    }

    public class SecurityPageFactory
    {
        // GET /private/security for the signed-in user and the selected company; kept in the iqSecurity table,
        // so that without the server the security data last loaded is used (as the stored herd is).
        public async Task<SecurityPageModel> CreateSecurityPageAsync()
        {
            var db = BradaRio.Database.Connection;
            // Creates the table when it is missing, so that Find in the exception filter also
            // works on a fresh database.
            db.CreateTable<SecurityCacheModel>();
            try
            {
                var api = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance().ConfigureAwait(false);
                var page = await api.GetSecurity().ConfigureAwait(false);
                var baseUrl = Locator.Current.GetService<IApiBaseUrlService>();
                // Set before caching, so the stored copy records the server it came from.
                if (page != null && baseUrl != null)
                    page.ApiURL = await baseUrl.GetApiBaseUrlAsync().ConfigureAwait(false);
                // A null page is returned as it is and leaves the stored copy untouched.
                if (page != null)
                    db.InsertOrReplace(new SecurityCacheModel { Json = JsonConvert.SerializeObject(page) });
                return page;
            }
            catch (Exception ex) when (db.Find<SecurityCacheModel>(0) is SecurityCacheModel stored)
            {
                LogHost.Default.Warn(ex, "Unable to load the security data, using the stored data.");
                // The stored page keeps the ApiURL it was saved with, which may differ from the
                // current setting.
                return JsonConvert.DeserializeObject<SecurityPageModel>(stored.Json);
            }
        }
    }
}
