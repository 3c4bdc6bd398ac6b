using System.Runtime.Serialization;

namespace ZalsaRen.Red.WPF.Module.JsonConvertEntity
{
    /// <summary>
    /// Serialized note body, matched to its annotation by NoteId.
    /// </summary>
    [DataContract]
    public class NoteJson
    {
        /// <summary>
        /// Note instance ID
        /// </summary>
        [DataMember]
        public string NoteId { get; set; }
        /// <summary>
        /// Note content
        /// </summary>
        [DataMember]
        public string Content { get; set; }
    }
}
