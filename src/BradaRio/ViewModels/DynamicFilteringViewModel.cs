using Newtonsoft.Json.Serialization;

namespace BradaRio.ViewModels
{
    // The open-cow list's form: a JSON template whose "filtering" and "sorting" placeholders ParseForm fills.
    public class DynamicFilteringViewModel
    {
        /// <summary>
        /// Camel-case names when serializing, so SortOrder is written as sortOrder.
        /// </summary>
        public IContractResolver JsonCamelCaseContractResolver { get; set; } = new CamelCasePropertyNamesContractResolver();
        public string ParsedJsonFormFilters { get; set; } = "{\"filtering\",\"sorting\"";
        public string ParsedJsonFormGroup { get; set; } = "}";
    }
}
