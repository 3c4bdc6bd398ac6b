namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// Contact-us details of a country.
    /// </summary>
    public class ContactUs
    {
        /// <summary>Email.</summary>
        public string Email { get; set; }

        /// <summary>Fax.</summary>
        public string Fax { get; set; }

        /// <summary>Number for international callers.</summary>
        public string InternationalCallers { get; set; }

        /// <summary>Phone.</summary>
        public string Phone { get; set; }

        /// <summary>Working hours.</summary>
        public string WorkingHours { get; set; }

        /// <summary>DX address.</summary>
        public string SendByDX { get; set; }

        /// <summary>Postal address.</summary>
        public PostToUs PostToUs { get; set; }
    }
}
