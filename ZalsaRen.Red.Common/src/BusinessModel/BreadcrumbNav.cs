using System.ComponentModel;

namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A TOC entry of a title, as read from its toc.json, with its depth in the tree.
    /// </summary>
    public class BreadcrumbNav : INotifyPropertyChanged
    {
        private bool isExpanded;

        /// <summary>Raised when <see cref="IsExpanded"/> changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The TOC id.</summary>
        public int TocId { get; set; }

        /// <summary>The TOC id of the parent entry; 0 for a top entry.</summary>
        public int ParentId { get; set; }

        /// <summary>The entry title.</summary>
        public string Title { get; set; }

        /// <summary>The guide card the entry belongs to.</summary>
        public string GuideCard { get; set; }

        /// <summary>The document id; empty for an entry without a document.</summary>
        public string DocId { get; set; }

        /// <summary>The document's HTML file name in the title's folder.</summary>
        public string FileName { get; set; }

        /// <summary>The depth in the tree; 0 for a top entry.</summary>
        public int Level { get; set; }

        /// <summary>Whether other entries have this one as parent.</summary>
        public bool HasChildren { get; set; }

        /// <summary>Whether the entry's children are shown; false when read.</summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
                }
            }
        }
    }
}
