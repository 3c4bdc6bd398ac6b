using System;
using System.Collections.Generic;
using System.Linq;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// The annotation tags of the signed-in user, kept in the AnnotationTag table in their own
    /// order.
    /// </summary>
    public class AnnCategoryTagUtil : AppServiceBase<AnnCategoryTagUtil>
    {
        /// <summary>
        /// The fixed palette, lower-case "#rrggbb". The last two are the dark colours that
        /// highlights show with less opacity.
        /// </summary>
        private static readonly string[] palette =
        {
            "#ffd800", "#ff8c00", "#e6194b", "#f032e6", "#3cb44b", "#00a3e0", "#4363d8", "#4c009a", "#363636"
        };

        /// <summary>
        /// The colours a tag may take, always in the same order.
        /// </summary>
        public List<TagColor> GetTagColors()
        {
            return palette.Select(c => new TagColor { ColorValue = c }).ToList();
        }

        /// <summary>
        /// The stored tags in their stored order.
        /// </summary>
        public List<AnnotationTag> GetTags()
        {
            return GlobalAccess.Instance.Connection.Query<AnnotationTagRow>(
                    "SELECT * FROM AnnotationTag WHERE Email = ? ORDER BY SortOrder, rowid", PublicationContentUtil.CurrentEmail)
                .Select(r => new AnnotationTag { TagId = Guid.Parse(r.TagId), Title = r.Title, Color = r.Color })
                .ToList();
        }

        /// <summary>
        /// Saves the given order of the tags: each tag takes its index in the list.
        /// </summary>
        public void Sort(List<AnnotationTag> tagsInOrder)
        {
            var db = GlobalAccess.Instance.Connection;
            GlobalAccess.Instance.RunInTransaction(() =>
            {
                for (var i = 0; i < tagsInOrder.Count; i++)
                {
                    db.Execute("UPDATE AnnotationTag SET SortOrder = ? WHERE TagId = ? AND Email = ?",
                        i, tagsInOrder[i].TagId.ToString(), PublicationContentUtil.CurrentEmail);
                }
            });
        }

        /// <summary>
        /// Adds a tag after the others and returns it.
        /// </summary>
        public AnnotationTag AddAndReturnTag(string title, string color)
        {
            var db = GlobalAccess.Instance.Connection;
            var tag = new AnnotationTag { TagId = Guid.NewGuid(), Title = title, Color = color };
            var order = db.ExecuteScalar<int>("SELECT COALESCE(MAX(SortOrder) + 1, 0) FROM AnnotationTag WHERE Email = ?",
                PublicationContentUtil.CurrentEmail);
            db.Insert(new AnnotationTagRow
            {
                TagId = tag.TagId.ToString(),
                Email = PublicationContentUtil.CurrentEmail,
                Title = title,
                Color = color,
                SortOrder = order
            });
            return tag;
        }

        /// <summary>
        /// Changes a tag's title and colour and returns it; null when no such tag is stored.
        /// </summary>
        public AnnotationTag UpdateAndReturnTag(Guid tagId, string title, string color)
        {
            var changed = GlobalAccess.Instance.Connection.Execute(
                "UPDATE AnnotationTag SET Title = ?, Color = ? WHERE TagId = ? AND Email = ?",
                title, color, tagId.ToString(), PublicationContentUtil.CurrentEmail);
            return changed == 0 ? null : new AnnotationTag { TagId = tagId, Title = title, Color = color };
        }

        /// <summary>
        /// Deletes a tag and takes it off every annotation; deleting a missing tag does nothing.
        /// </summary>
        public void DeleteTag(Guid tagId)
        {
            var db = GlobalAccess.Instance.Connection;
            var id = tagId.ToString();
            GlobalAccess.Instance.RunInTransaction(() =>
            {
                db.Execute("DELETE FROM AnnotationTag WHERE TagId = ? AND Email = ?", id, PublicationContentUtil.CurrentEmail);
                var rows = db.Query<AnnotationRow>("SELECT * FROM Annotation WHERE Email = ? AND CategoryTagIDs LIKE ?",
                    PublicationContentUtil.CurrentEmail, "%" + id + "%");
                foreach (var row in rows)
                {
                    var ids = AnnotationUtil.ParseTagIds(row.CategoryTagIDs);
                    ids.Remove(tagId);
                    db.Execute("UPDATE Annotation SET CategoryTagIDs = ? WHERE AnnotationCode = ?",
                        AnnotationUtil.JoinTagIds(ids), row.AnnotationCode);
                }
            });
        }
    }
}
