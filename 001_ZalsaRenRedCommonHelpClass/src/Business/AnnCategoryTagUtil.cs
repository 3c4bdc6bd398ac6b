using System;
using System.Collections.Generic;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// The annotation tags of the signed-in user.
    /// </summary>
    public class AnnCategoryTagUtil : AppServiceBase<AnnCategoryTagUtil>
    {
        /// <summary>
        /// The colours a tag may take.
        /// </summary>
        public List<TagColor> GetTagColors()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The stored tags in their stored order.
        /// </summary>
        public List<AnnotationTag> GetTags()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Saves the given order of the tags.
        /// </summary>
        public void Sort(List<AnnotationTag> tagsInOrder)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Adds a tag and returns it.
        /// </summary>
        public AnnotationTag AddAndReturnTag(string title, string color)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Changes a tag and returns it.
        /// </summary>
        public AnnotationTag UpdateAndReturnTag(Guid tagId, string title, string color)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes a tag; deleting a missing tag does nothing.
        /// </summary>
        public void DeleteTag(Guid tagId)
        {
            throw new NotImplementedException();
        }
    }
}
