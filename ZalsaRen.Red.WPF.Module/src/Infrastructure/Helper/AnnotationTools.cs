/*
 * Holds annotation edit state in two static AnnotationSession objects shared across the app: one
 * for a new annotation and one for changes to an existing one. SaveDocInfo fills the range of the
 * new one, SaveAttachedData writes id, tags, note and type into both, and ModifyHighlightScope
 * updates the range of the second. The getters return the live objects, so a later save changes
 * what an earlier caller holds.
 */
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using System;
using System.Collections.Generic;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.Helper
{
    public static class AnnotationTools
    {
        /// <summary>
        /// Loaded once, when the class is initialized, from the AnnCategoryTagUtil service.
        /// </summary>
        public static readonly List<TagColor> TagColors 
            = AppServiceBase<AnnCategoryTagUtil>.Instance.GetTagColors();

        private static AnnotationSession annotation = new AnnotationSession();
        private static AnnotationSession modify = new AnnotationSession();

        /// <summary>
        /// Save the Annotation DocInfos.
        /// </summary>
        /// <param name="tocId"></param>
        /// <param name="docId_s"></param>
        /// <param name="fileName_s"></param>
        /// <param name="path_s"></param>
        /// <param name="docId_e"></param>
        /// <param name="fileName_e"></param>
        /// <param name="path_e"></param>
        public static void SaveDocInfo(string tocId, string docId_s, string fileName_s, string path_s, 
            string docId_e, string fileName_e, string path_e)
        {
            annotation.TocId = tocId;
            annotation.StartDocId = docId_s;
            annotation.StartFileName = fileName_s;
            annotation.StartLevelId = string.Empty;
            // path_s has the form "xpath:offset"; for example, "/p[2]:15" gives the xpath "/p[2]"
            // and the offset 15. A path without a colon throws IndexOutOfRangeException and a
            // non-numeric offset throws FormatException, after the fields above are already set.
            annotation.StartXpath = path_s.Split(':')[0];
            annotation.StartOffset = int.Parse(path_s.Split(':')[1]);
            annotation.EndDocId = docId_e;
            annotation.EndFileName = fileName_e;
            annotation.EndLevelId = string.Empty;
            annotation.EndXpath = path_e.Split(':')[0];
            annotation.EndOffset = int.Parse(path_e.Split(':')[1]);
        }

        public static void SaveAttachedData(string id, List<Guid> tags, string note, AnnotationType type)
        {
            annotation.Id = id;
            // Both sessions get the same list object, so a change made through one session shows
            // in the other.
            annotation.AttachedTags = tags;
            annotation.NoteInput = note;
            annotation.Type = type;
            modify.Id = id;
            modify.AttachedTags = tags;
            modify.NoteInput = note;
            modify.Type = type;
        }

        public static AnnotationSession GetAnnotationData()
        {
            return annotation;
        }

        public static AnnotationSession GetModifyData()
        {
            return modify;
        }

        public static void ModifyHighlightScope(string startInfo, string endInfo, string highlightText)
        {
            modify.HighlightText = highlightText;
            // A null or empty part leaves the previous values for that end in place.
            modify.IsStartModify = !string.IsNullOrEmpty(startInfo);
            modify.IsEndModify = !string.IsNullOrEmpty(endInfo);
            if (modify.IsStartModify)
            {
                // startInfo has the form "tocId,docId,fileName,xpath:offset"; for example,
                // "7,d1,f.xml,/p:3" gives TocId "7", StartXpath "/p" and StartOffset 3.
                string[] doc_array         = startInfo.Split(',');
                modify.TocId               = doc_array[0];
                modify.StartDocId          = doc_array[1];
                modify.StartFileName       = doc_array[2];
                modify.StartLevelId        = string.Empty;
                modify.StartXpath = doc_array[3].Split(':')[0];
                modify.StartOffset         = int.Parse(doc_array[3].Split(':')[1]);
            }
            if (modify.IsEndModify)
            {
                string[] doc_array          = endInfo.Split(',');
                // When both parts are given, the tocId from the end part overwrites the one from
                // the start part.
                modify.TocId                = doc_array[0];
                modify.EndDocId             = doc_array[1];
                modify.EndFileName          = doc_array[2];
                modify.EndLevelId           = string.Empty;
                modify.EndXpath = doc_array[3].Split(':')[0];
                modify.EndOffset            = int.Parse(doc_array[3].Split(':')[1]);
            }
        }
    }
}
