/*
 * Copies contact details from a ContactUs model into read-only strings for the view.
 */
using ZalsaRen.Red.Common.BusinessModel;
namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    public class ContactUsViewModel
    {
        public string Phone { get; private set; }
        public string InternationalCallers { get; private set; }
        public string Email { get; private set; }
        public string Fax { get; private set; }
        public string PostToUs { get; private set; }
        public string SendByDX { get; private set; }
        public string WorkingHours { get; private set; }

        public ContactUsViewModel(ContactUs contactUs)
        {
            Email = contactUs.Email;
            Fax = contactUs.Fax;
            InternationalCallers = contactUs.InternationalCallers;
            // Title, a line break, then content with the space after each line break removed; for
            // example "A\n B" becomes "A\nB".
            PostToUs = contactUs.PostToUs.Title +"\n" + contactUs.PostToUs.Content.Replace("\n ", "\n");
            SendByDX = contactUs.SendByDX;
            // The phone text is directly followed by the working-hours text, with no separator.
            WorkingHours = contactUs.Phone + contactUs.WorkingHours;
        }
    }
}
