/*
 * Pairs a first note id with a partial note info string.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Helper
{
    public class PartialNotesInfo
    {
        public string FirstNoteId { get; set; }

        public string partialNoteInfo { get; set; }
    }
}
