namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// An entry of a title's dictionary.json.
    /// </summary>
    internal class DictionaryEntry
    {
        public string Term { get; set; }
        public string Definition { get; set; }
    }
}
