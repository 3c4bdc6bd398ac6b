/*
 * Holds per-title display state for the publication list that is worked out at run time rather
 * than stored. PublicationManagementViewModel.PublicationGrouped builds one for each title: the
 * full constructor in group mode, the parameterless one otherwise. It then shows only titles whose
 * IsFirstTitleInGroup is true.
 */
namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    /// <summary>
    /// Dynamic publication group info which should not be defined in the publication business model.
    /// Only used to assit front end view;
    /// </summary>
    public class PublicationGroupDynamicInfo
    {
        public bool IsGrouped { get; set; }

        public bool IsFirstTitleInGroup { get; set; }

        /// <summary>
        /// Group member count as text, e.g. "3" for a group of three titles; a title with group id
        /// 0 gets "0".
        /// </summary>
        public string ChildrenNoInGroup { get; set; }

        public bool IsDownloadorUpdateAvailable { get; set; }

        public string GroupStatusLable { get; set; }
        public bool IsAllExpired { get; set; }

        public bool IsAllLoan { get; set; }

        public string LoanInfo { get; set; }

        public PublicationGroupDynamicInfo()
        {
            this.IsGrouped = false;
            // True by default because the list keeps only first titles, so with grouping off every
            // title stays visible.
            this.IsFirstTitleInGroup = true;
            this.ChildrenNoInGroup = "0";
            this.IsDownloadorUpdateAvailable = false;
            this.IsAllExpired = false;
            this.IsAllLoan = false;
            this.LoanInfo = string.Empty;
        }

        public PublicationGroupDynamicInfo(bool isGrouped, bool isFirstTitleInGroup, string childrenNoInGroup, bool isDownloadorUpdateAvailable = false, string groupStatusLable="", bool isAllExpired=false, bool isAllLoan=false, string loanInfo="")
        {
            this.IsGrouped = isGrouped;
            this.IsFirstTitleInGroup = isFirstTitleInGroup;
            this.ChildrenNoInGroup = childrenNoInGroup;
            this.IsDownloadorUpdateAvailable = isDownloadorUpdateAvailable;
            this.GroupStatusLable = groupStatusLable;
            this.IsAllExpired = isAllExpired;
            this.IsAllLoan = isAllLoan;
            this.LoanInfo = loanInfo;
        }
    }
}
