namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A country the service runs in, read from the countries data file.
    /// </summary>
    public class Country
    {
        /// <summary>The country code.</summary>
        public string CountryCode { get; set; }

        /// <summary>The name shown.</summary>
        public string CountryName { get; set; }

        /// <summary>The base address of the content service.</summary>
        public string ServiceAddress { get; set; }

        /// <summary>Customer support phone.</summary>
        public string CustomerSupportTEL { get; set; }

        /// <summary>Customer support email.</summary>
        public string CustomerSupportEmail { get; set; }

        /// <summary>Contact-us details.</summary>
        public ContactUs ContactUs { get; set; }

        /// <summary>Terms and conditions as HTML.</summary>
        public string TermsAndConditions { get; set; }
    }
}
