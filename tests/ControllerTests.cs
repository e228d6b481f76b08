using EPiServerXFormSearchGadget.Models;
using Xunit;

namespace EPiServerXFormSearchGadget.Tests
{
    public class ControllerTests
    {
        private readonly Host host = new Host();

        [Fact]
        public void SavedConfigurationIsGivenBackForThatGadget()
        {
            host.Controller().SaveConfiguration(Host.GadgetId, 3, ";");

            var settings = (Settings)host.Controller().Configuration(Host.GadgetId).Model;
            Assert.Equal(3, settings.ResultsPerPage);
            Assert.Equal(";", settings.CsvDelimiter);
            Assert.Equal(10, ((Settings)host.Controller().Configuration(System.Guid.NewGuid()).Model).ResultsPerPage);
        }
    }
}
