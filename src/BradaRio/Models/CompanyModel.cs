/*
 * Describes a company and a list of companies. AliasAs sets the key names Refit uses when these
 * objects are sent as query or form values. SerializeToJson goes through Newtonsoft.Json, which
 * does not read AliasAs, so it writes the C# property names instead.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Refit;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class CompanyModel
    {
        [AliasAs("identifier")]
        public string Identifier { get; set; }

        [AliasAs("ubn")]
        public string Ubn { get; set; }

        [AliasAs("name")]
        public string Name { get; set; }

        [AliasAs("address")]
        public string Address { get; set; }

        [AliasAs("postalCode")]
        public string PostalCode { get; set; }

        [AliasAs("city")]
        public string City { get; set; }

        [AliasAs("state")]
        public string State { get; set; }

        [AliasAs("country")]
        public string Country { get; set; }

        [AliasAs("panId")]
        public string PanId { get; set; }

        /// <summary>
        /// Shared empty instance; its setters are public, so a change made through it is seen by
        /// every user of Default.
        /// </summary>
        public static CompanyModel Default { get; } = new CompanyModel();

        /// <summary>
        /// Kept out of JSON so SerializeToJson does not write out the cache singleton.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public BradaRio.Services.ProtectedCache ProtectedCache => BradaRio.Services.ProtectedCache.Instance;

        public string SerializeToJson() => Newtonsoft.Json.JsonConvert.SerializeObject(this);
    }

    [Localizable(false)]
    public class CompaniesListModel
    {
        [AliasAs("total")]
        public int Total { get; set; }

        [AliasAs("companies")]
        public List<CompanyModel> Companies { get; set; }
    }
}
