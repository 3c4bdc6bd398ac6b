using System;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// The legal dictionary shipped with a title.
    /// </summary>
    public class DictionaryUtil : AppServiceBase<DictionaryUtil>
    {
        /// <summary>
        /// Whether the dictionary of a title is on this device.
        /// </summary>
        public static bool IsDictionaryDownloaded(int bookId)
        {
            throw new NotImplementedException();
        }
    }
}
