/*
 * Extension methods that turn a publication's added, deleted and updated guide card lists into
 * display text, one card name per line. All three follow the same path: a null or empty list
 * returns a message looked up by key in the module's resources, and otherwise the cards with a
 * non-empty Name are joined with Environment.NewLine.
 */
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.Properties;
using System;
using System.Linq;
using System.Text;

namespace ZalsaRen.Red.WPF.Module.Infrastructure
{
    public static class PublicationExtention
    {
        public static string GetAddedGuideCards(this Publication publication)
        {
            if (publication.AddedGuideCard == null || publication.AddedGuideCard.Count == 0)
            {

                return Resources.ResourceManager.GetString("NoAddedGuideCardsMsg");

            }
            // If every card has a null or empty Name, the result is an empty string, not the
            // resource message; Trim only strips whitespace at the two ends of the joined text.
            return string.Join(Environment.NewLine, publication.AddedGuideCard.Where(x => !string.IsNullOrEmpty(x.Name)).Select(x => x.Name)).Trim();

        }

        public static string GetDeletedGuideCards(this Publication publication)
        {
            if (publication.DeletedGuideCard == null || publication.DeletedGuideCard.Count == 0)
            {

                return Resources.ResourceManager.GetString("NoDeletedGuideCardsMsg");
            }
            return string.Join(Environment.NewLine, publication.DeletedGuideCard.Where(x => !string.IsNullOrEmpty(x.Name)).Select(x => x.Name)).Trim();

        }

        public static string GetUpdatedGuideCards(this Publication publication)
        {
            if (publication.UpdatedGuideCard == null || publication.UpdatedGuideCard.Count == 0)
            {

                return Resources.ResourceManager.GetString("NoUpdatedGuideCardsMsg");
            }
            return string.Join(Environment.NewLine, publication.UpdatedGuideCard.Where(x => !string.IsNullOrEmpty(x.Name)).Select(x => x.Name)).Trim();

        }
    }
}
