using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.Common.Services
{
    /// <summary>
    /// The app's configuration shipped with the layer.
    /// </summary>
    public static class ConfigurationService
    {
        /// <summary>The countries data file, embedded in this assembly from Data/countries.json.</summary>
        private const string CountriesResource = "ZalsaRen.Red.Common.Data.countries.json";

        /// <summary>
        /// When set, the countries are read from this file (same format) instead of the embedded one, so a run can name
        /// its own service address.
        /// </summary>
        public static string CountriesFilePath { get; set; }

        /// <summary>
        /// Every country the service runs in, in the file's order. The list is never empty.
        /// </summary>
        public static List<Country> GetAllCountryMap()
        {
            using (var stream = CountriesFilePath != null ? File.OpenRead(CountriesFilePath)
                : typeof(ConfigurationService).Assembly.GetManifestResourceStream(CountriesResource))
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<List<Country>>(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// The country with the given code, or null when the code is empty or no country has it.
        /// </summary>
        internal static Country FindCountry(string countryCode)
        {
            return string.IsNullOrEmpty(countryCode) ? null : GetAllCountryMap().FirstOrDefault(c => c.CountryCode == countryCode);
        }
    }
}
