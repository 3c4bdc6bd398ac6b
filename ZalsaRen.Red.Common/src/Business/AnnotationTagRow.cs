/*
 * Maps the stored annotation tags for SQLite, one row per tag, each scoped to an account by Email.
 */
using SQLite;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// A row of the AnnotationTag table.
    /// </summary>
    [Table("AnnotationTag")]
    internal class AnnotationTagRow
    {
        /// <summary>
        /// The tag's Guid as text; every query matches it by Guid.ToString().
        /// </summary>
        [PrimaryKey]
        public string TagId { get; set; }
        public string Email { get; set; }
        public string Title { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// A new tag takes the account's highest value plus one (0 when it has none); a saved order
        /// becomes 0, 1, 2; ties read back in rowid order.
        /// </summary>
        public int SortOrder { get; set; }
    }
}
