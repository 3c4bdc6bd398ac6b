/*
 * Backs an annotation panel that switches between highlight and note modes, shows a checkable tag
 * list, and lets the user create, edit, delete and reorder tags. Tags are loaded from the shared
 * AnnCategoryTagUtil service in the constructor. Each add, edit or delete goes to that service
 * first, is then mirrored into TagCollections, and raises UpdateTagCollection so listeners can
 * follow. Visibility properties choose what the view shows: SwitchAnnoAndTag flips between the
 * annotation board and the tag-entry board, and Switch sets the title, note panel and new-note
 * button from the current AnnotationType. EditTagID carries the tag being edited from
 * NewTagBoardOpened or EditTagDialogOpen into NewTag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Notification;
using ZalsaRen.Red.WPF.Module.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;

namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    public class AnnotationViewModel : BindableBase
    {
        /// <summary>
        /// Raised after TagCollections changes by an add, edit or delete, with the affected item
        /// and the kind of change.
        /// </summary>
        public delegate void UpdateTagCollectionHandle(TagItem tagItem, TagEditEnum tagEditEnum);
        public event UpdateTagCollectionHandle UpdateTagCollection;

        /// <summary>
        /// Raised by InvokeTagCollection with the tag id and direction passed on unchanged; this
        /// class does not reorder the list itself.
        /// </summary>
        public delegate void SortTagCollectionHandle(Guid tagid, string moveDirection);
        public event SortTagCollectionHandle SortTagCollection;

        private string annotationTitle;
        public string AnnotationTitle
        {
            get { return annotationTitle; }
            set { SetProperty(ref annotationTitle, value); }
        }

        /// <summary>
        /// Index into AnnotationTools.TagColors for the chosen colour; NewTag only acts when it is
        /// above -1.
        /// </summary>
        private int selectedTag;
        public int SelectedTag
        {
            get { return selectedTag; }
            set { SetProperty(ref selectedTag, value); }
        }

        /// <summary>
        /// Each TagItem pairs a stored tag with IsCheck, which marks whether the tag applies to the
        /// annotation being edited.
        /// </summary>
        private ObservableCollection<TagItem> tagCollections;
        public ObservableCollection<TagItem> TagCollections
        {
            get { return tagCollections; }
            private set { SetProperty(ref tagCollections, value); }
        }

        private Visibility newNoteBtnVisible;
        public Visibility NewNoteBtnVisible
        {
            get { return newNoteBtnVisible; }
            private set { SetProperty(ref newNoteBtnVisible, value); }
        }

        private Visibility notePanelVisibility;
        public Visibility NotePanelVisibility
        {
            get { return notePanelVisibility; }
            private set { SetProperty(ref notePanelVisibility, value); }
        }

        private Visibility highlightPanelVisibility;
        public Visibility HighlightPanelVisibility
        {
            get { return highlightPanelVisibility; }
            private set { SetProperty(ref highlightPanelVisibility, value); }
        }

        /// <summary>
        /// Starts collapsed; Switch reads it, so the edit-tags title wins while the tag editor is
        /// open.
        /// </summary>
        private Visibility editTagPanelVisibility = Visibility.Collapsed;
        public Visibility EditTagPanelVisibility
        {
            get { return editTagPanelVisibility; }
            private set { SetProperty(ref editTagPanelVisibility, value); }
        }

        private Visibility annotationBoardVisible;
        public Visibility AnnotationBoardVisible
        {
            get { return annotationBoardVisible; }
            private set { SetProperty(ref annotationBoardVisible, value); }
        }

        /// <summary>
        /// Starts collapsed while AnnotationBoardVisible defaults to Visible (the enum's zero
        /// value), so the annotation board shows first.
        /// </summary>
        private Visibility newTagBoardVisible = Visibility.Collapsed;
        public Visibility NewTagBoardVisible
        {
            get { return newTagBoardVisible; }
            private set { SetProperty(ref newTagBoardVisible, value); }
        }

        private string newTagTitle;
        public string NewTagTitle
        {
            get { return newTagTitle; }
            set { SetProperty(ref newTagTitle, value); }
        }

        private string tagNameText;
        public string TagNameText
        {
            get { return tagNameText; }
            set { SetProperty(ref tagNameText, value); }
        }

        private string noteInput;
        public string NoteInput
        {
            get { return noteInput; }
            set { SetProperty(ref noteInput, value); }
        }

        /// <summary>
        /// Guid.Empty means NewTag creates a tag; any other value is the id of the tag being
        /// edited.
        /// </summary>
        private Guid EditTagID
        {
            get;
            set;
        }

        /// <summary>
        /// Last mode passed to Switch; EditorBoardClosed reapplies it and GetAnnotationType returns
        /// it when there is note text.
        /// </summary>
        private AnnotationType AnnoStatue
        {
            get;
            set;
        }

        public DelegateCommand NewTagBoardOpenedCommand
        {
            get;
            private set;
        }

        public DelegateCommand NewNoteBoardOpenedCommand
        {
            get;
            private set;
        }

        public DelegateCommand EditorBoardOpenedCommand
        {
            get;
            private set;
        }

        public DelegateCommand EditorBoardClosedCommand
        {
            get;
            private set;
        }

        public DelegateCommand NewTagCommand
        {
            get;
            private set;
        }

        public DelegateCommand CancelAddTagCommand
        {
            get;
            private set;
        }

        public DelegateCommand DeleteNoteCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Wires each command to its handler, then builds TagCollections from the service's stored
        /// tags, all unchecked.
        /// </summary>
        public AnnotationViewModel()
        {
            NewTagCommand = new DelegateCommand(NewTag);
            CancelAddTagCommand = new DelegateCommand(CancelAddTag);

            NewTagBoardOpenedCommand = new DelegateCommand(NewTagBoardOpened);
            NewNoteBoardOpenedCommand = new DelegateCommand(NewNoteBoardOpened);
            EditorBoardOpenedCommand = new DelegateCommand(EditorBoardOpened);
            EditorBoardClosedCommand = new DelegateCommand(EditorBoardClosed);
            DeleteNoteCommand = new DelegateCommand(DeleteNote);

            var tags = AppServiceBase<AnnCategoryTagUtil>.Instance.GetTags();
            var collections = tags.Select(tag => new TagItem { Tag = tag, IsCheck = false });
            TagCollections = new ObservableCollection<TagItem>(collections);
        }

        public void TagOrderChanged()
        {
            // Passes the tags in their current collection order so the service can store that
            // order.
            AppServiceBase<AnnCategoryTagUtil>.Instance.Sort(TagCollections.Select(x => x.Tag).ToList());
        }

        private void CancelAddTag()
        {
            SwitchAnnoAndTag(true);
        }

        private void NewTag()
        {
            // An empty name or unset colour leaves both boards as they are, so the tag board stays
            // open for correction.
            if (!string.IsNullOrEmpty(TagNameText) && SelectedTag > -1)
            {
                if (EditTagID == Guid.Empty)
                {
                    // A new tag is appended at the end of the list and starts checked.
                    var tag = AppServiceBase<AnnCategoryTagUtil>.Instance.AddAndReturnTag(TagNameText, AnnotationTools.TagColors[SelectedTag].ColorValue);
                    var tagitem = new TagItem { Tag = tag, IsCheck = true };

                    TagCollections.Add(tagitem);
                    UpdateTagCollection(tagitem, TagEditEnum.New);
                }
                else
                {
                    var tag = AppServiceBase<AnnCategoryTagUtil>.Instance.UpdateAndReturnTag(EditTagID, TagNameText, AnnotationTools.TagColors[SelectedTag].ColorValue);
                    // The item is replaced rather than changed in place, keeping its check state,
                    // so the ObservableCollection raises a replace notification for the view.
                    var idx = TagCollections.ToList().FindIndex(x => x.Tag.TagId == EditTagID);
                    // If the tag is not in the list, the service update has still happened but no
                    // event is raised.
                    if (idx > -1)
                    {
                        TagCollections[idx] = new TagItem { Tag = tag, IsCheck = TagCollections[idx].IsCheck };
                        UpdateTagCollection(TagCollections[idx], TagEditEnum.Edit);
                    }
                }
                // The annotation board returns only after a valid save; invalid input skips this.
                SwitchAnnoAndTag(true);
            }
        }

        private void EditorBoardClosed()
        {
            // The tag editor is collapsed before Switch so the title check inside Switch picks the
            // highlight or annotation title.
            HighlightPanelVisibility = Visibility.Visible;
            EditTagPanelVisibility = Visibility.Collapsed;
            Switch(AnnoStatue);
        }

        private void EditorBoardOpened()
        {
            // Switch is not called here, so AnnoStatue is kept and EditorBoardClosed can restore
            // it.
            AnnotationTitle = Resources.EditTagsTitle;
            HighlightPanelVisibility = Visibility.Collapsed;
            EditTagPanelVisibility = Visibility.Visible;
        }

        private void NewNoteBoardOpened()
        {
            Switch(AnnotationType.Note);
        }

        private void NewTagBoardOpened()
        {
            SwitchAnnoAndTag(false);
            // Resets to the first colour and clears EditTagID, so a leftover id from an earlier
            // edit does not turn this into an update.
            SelectedTag = 0;
            EditTagID = Guid.Empty;
            NewTagTitle = Resources.NewTagTitle;
            TagNameText = string.Empty;
        }

        public void Switch(AnnotationType statue)
        {
            AnnoStatue = statue;
            // Title priority: edit-tags panel open gives EditTagTitle, otherwise Highlight gives
            // the highlight text, and any other type gives the annotation title; for example
            // Switch(Note) with the editor collapsed gives AnnotationTitle.
            AnnotationTitle = EditTagPanelVisibility == Visibility.Visible ? Resources.EditTagTitle : AnnoStatue == AnnotationType.Highlight ? Resources.Highlight : Resources.AnnotationTitle;
            // The new-note button and the note panel are always opposite: Highlight shows the
            // button and hides the panel, and any other type does the reverse.
            NewNoteBtnVisible = AnnoStatue == AnnotationType.Highlight ? Visibility.Visible : Visibility.Collapsed;
            NotePanelVisibility = AnnoStatue == AnnotationType.Highlight ? Visibility.Collapsed : Visibility.Visible;
        }

        private void SwitchAnnoAndTag(bool isAnnotation)
        {
            // The two boards are always set to opposite visibilities.
            NewTagBoardVisible = isAnnotation ? Visibility.Collapsed : Visibility.Visible;
            AnnotationBoardVisible = isAnnotation ? Visibility.Visible : Visibility.Collapsed;
        }

        public void DeleteTag(Guid guid)
        {
            // Nothing changes unless the user confirms; the removal event is raised only if the
            // tag was in the list.
            if (ServiceFactory.GetService<INotificationService>().Confirm(Resources.DeleteTagConfirmMessage, string.Empty, null))
            {
                AppServiceBase<AnnCategoryTagUtil>.Instance.DeleteTag(guid);
                var deleteTag = TagCollections.FirstOrDefault(x => x.Tag.TagId == guid);
                AppServiceBase<AnnCategoryTagUtil>.Instance.DeleteTag(guid);
                if (deleteTag != null)
                {
                    TagCollections.Remove(deleteTag);
                    UpdateTagCollection(deleteTag, TagEditEnum.Delete);
                }
            }
        }

        public void EditTagDialogOpen(Guid guid)
        {
            SwitchAnnoAndTag(false);
            var tag = TagCollections.FirstOrDefault(x => x.Tag.TagId == guid);
            // The colour index is found by matching ColorValue in the palette; no match gives -1,
            // which NewTag rejects.
            SelectedTag = AnnotationTools.TagColors.FindIndex(x => x.ColorValue == tag.Tag.Color);
            EditTagID = guid;
            NewTagTitle = Resources.EditTagTitle;
            TagNameText = tag.Tag.Title;
        }

        public AnnotationType GetAnnotationType()
        {
            // Null or empty note text counts as a highlight whatever the mode; for example mode
            // Note with "" returns Highlight.
            if (!string.IsNullOrEmpty(this.NoteInput))
            {
                return AnnoStatue;
            }
            else
            {
                return AnnotationType.Highlight;
            }
        }

        public void RestoreEditDialog(Annotation annotation)
        {
            NoteInput = annotation.NoteText;
            foreach (var item in TagCollections)
            {
                // Every tag's check state is overwritten: checked only if its id is in the
                // annotation's CategoryTagIDs, unchecked otherwise.
                item.IsCheck = annotation.CategoryTagIDs.Contains(item.Tag.TagId);
            }
        }

        public void DeleteNote()
        {
            if (ServiceFactory.GetService<INotificationService>().Confirm("Delete Note? ", string.Empty, null))
            {
                // Clearing the text also makes GetAnnotationType return Highlight afterwards.
                NoteInput = string.Empty;
                Switch(AnnotationType.Highlight);
            }
        }

        public void InvokeTagCollection(Guid tagid, string direction)
        {
            SortTagCollection(tagid, direction);
        }
    }
}
