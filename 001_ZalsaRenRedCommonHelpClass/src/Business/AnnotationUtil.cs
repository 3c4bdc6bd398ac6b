using System;
using System.Collections.Generic;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// The annotations of the signed-in user.
    /// </summary>
    public class AnnotationUtil : AppServiceBase<AnnotationUtil>
    {
        /// <summary>
        /// Deletes an annotation of a title.
        /// </summary>
        public void DeleteAnnotation(Guid annotationCode, int bookId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The annotations matching the filters, across all titles when bookId is -1; never null.
        /// </summary>
        public List<Annotation> GetAnnotations(AnnotationType type, List<Guid> tagIds, bool includeUntagged, string keywords, int bookId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The number of stored annotations.
        /// </summary>
        public int GetAnnotationCount()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Saves an annotation; true on success.
        /// </summary>
        public bool UpdateAnnotation(Annotation annotation)
        {
            throw new NotImplementedException();
        }
    }
}
