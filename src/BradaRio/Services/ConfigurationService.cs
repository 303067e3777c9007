/*
 * Supplies screen configuration; the only implementation returns a fixed company screen whose
 * title is an English literal.
 */
namespace BradaRio.Services
{
    public interface IConfigurationService
    {
        CompanyScreenConfiguration CompanyScreen { get; }
    }

    public class CompanyScreenConfiguration
    {
        public string Title { get; set; }
    }

    public class ConfigurationService : IConfigurationService
    {
        public CompanyScreenConfiguration CompanyScreen { get; } = new CompanyScreenConfiguration { Title = "Select a company" };
    }
}
