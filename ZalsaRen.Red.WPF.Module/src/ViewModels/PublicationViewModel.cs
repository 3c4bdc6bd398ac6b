/*
 * Holds the bindable state of one publication shown in the WPF shell and runs its download,
 * cancel, delete, info and open actions. Data enters through UpdateData, which copies a
 * Publication into the properties and then calls UpdateStatus to work out which buttons, labels
 * and loan notes the view shows. Download starts a cancellable task through PublicationUtil, feeds
 * progress into DownloadProgressChanged, and publishes success or failure events on the shared
 * Prism event aggregator. Each instance subscribes to those events, and its success, failure and
 * cancel handlers act only when the event's BookId matches its own. Standard and additional titles
 * also publish an UpdateAutomaticallyEvent, so a matching partner title in the same group can
 * start its own download.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Notification;
using ZalsaRen.Red.WPF.Module.Events;
using ZalsaRen.Red.WPF.Module.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Threading;
using System.IO.Compression;
using System.Windows.Input;
using ZalsaRen.Red.Common;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using Microsoft.Practices.Prism.PubSubEvents;


using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using System.Text.RegularExpressions;



namespace ZalsaRen.Red.WPF.Module.ViewModels
{
  public class PublicationViewModel : BindableBase
  {
      /// <summary>
      /// Replaced by a new source on every Download call, so both cancel paths cancel only the most
      /// recent download of this instance. It stays null until the first download starts, which is
      /// why each cancel path checks it first.
      /// </summary>
      private CancellationTokenSource tokenSource;

      /// <summary>
      /// Set each time UpdateAutomatically shows its prompt. It holds only the last dialog shown.
      /// </summary>
      private UpdateAutomaticallyDialog AutomaticallyDialog;

      private Window GroupWindow;

      /// <summary>
      /// Backing field for the EventAggregator property, which resolves it from the IoC container
      /// on first use and then reuses it.
      /// </summary>
      private IEventAggregator eventAggregator;


      #region property

      private int bookId;
      /// <summary>
      /// Identity of this view model. UpdateData ignores any publication with a different BookId,
      /// and the event handlers compare incoming payloads against this value.
      /// </summary>
      public int BookId
      {
          get
          {
              return bookId;
          }
          set
          {
                  SetProperty(ref bookId, value, "BookId");
          }
      }

      private string title;
      public string Title
      {
          get
          {
              return title;
          }
          set
          {
                  SetProperty(ref title, value, "Title");
          }
      }

      private string fullTitle;
      /// <summary>
      /// Keeps the unmodified publication name. Title starts as the same text but may have
      /// HVDateIndicator stripped from it in UpdateData.
      /// </summary>
      public string FullTitle
      {
          get
          {
              return fullTitle;
          }
          set
          {
              SetProperty(ref fullTitle, value, "FullTitle");
          }
      }

      private string author;
      public string Author
      {
          get
          {
              return author;
          }
          set
          {
                  SetProperty(ref author, value, "Author");
          }
      }

      private string countryCode;
      public string CountryCode
      {
          get
          {
              return countryCode;
          }
          set
          {
                  SetProperty(ref countryCode, value, "CountryCode");
          }
      }

      private string primaryColor;
      public string PrimaryColor
      {
          get
          {
              return primaryColor;
          }
          set
          {
                  SetProperty(ref primaryColor, value, "PrimaryColor");
          }
      }

      private string secondaryColor;
      public string SecondaryColor
      {
          get
          {
              return secondaryColor;
          }
          set
          {
                  SetProperty(ref secondaryColor, value, "SecondaryColor");
          }
      }

      private string fontColor;
      public string FontColor
      {
          get
          {
              return fontColor;
          }
          set
          {
              SetProperty(ref fontColor, value, "FontColor");
          }
      }

      private bool showDownloadBtn;
      /// <summary>
      /// Worked out by UpdateStatus from the status and the failure flag, and cleared as soon as a
      /// download begins.
      /// </summary>
      public bool ShowDownloadBtn
      {
        get
        {
          return showDownloadBtn;
        }
        set
        {
          SetProperty(ref showDownloadBtn, value, "ShowDownloadBtn");
        }
      }

      private bool showBookStatus = true;
      /// <summary>
      /// Starts as true so the status labels show before the first UpdateStatus call.
      /// </summary>
      public bool ShowBookStatus
      {
          get
          {
              return showBookStatus;
          }
          set
          {
              SetProperty(ref showBookStatus, value, "ShowBookStatus");
          }
      }

      private bool downloadFailed;
      /// <summary>
      /// Set by OnDownloadFailed and cleared by ClearDownloadErrorAction, by the start of a
      /// download, or by UpdateStatus while downloading or expired. While true, UpdateStatus hides
      /// the status area and the download, update and open buttons.
      /// </summary>
      public bool DownloadFailed
      {
        get
        {
          return downloadFailed;
        }
        set
        {
          SetProperty(ref downloadFailed, value, "DownloadFailed");
        }
      }

      private string downloadFailedLabel;
      public string DownloadFailedLabel
      {
        get
        {
          return downloadFailedLabel;
        }
        set
        {
          SetProperty(ref downloadFailedLabel, value, "DownloadFailedLabel");
        }
      }

      private bool isDownloading;
      /// <summary>
      /// Only this class can set it. It is true from the start of Download, or from
      /// InitialDownloadStatue, until a result or a matching event arrives. UpdateStatus and
      /// UpdateAutomatically both read it.
      /// </summary>
      public bool IsDownloading
      {
          get
          {
              return isDownloading;
          }
          private set
          {
              SetProperty(ref isDownloading, value, "IsDownloading");
          }
      }

      private string downloadingLabel;
      public string DownloadingLabel
      {
        get
        {
          return downloadingLabel;
        }
        set
        {
          SetProperty(ref downloadingLabel, value, "DownloadingLabel");
        }
      }

      private int downloadProgress;
      /// <summary>
      /// Percent handed in by the download's progress callback, reset to 0 when a download starts.
      /// </summary>
      public int DownloadProgressValue
      {
        get
        {
          return downloadProgress;
        }
        set
        {
          SetProperty(ref downloadProgress, value, "DownloadProgressValue");
        }
      }

      /// <summary>
      /// Raw byte count copied from the publication. SizeInfo holds its label, and this property
      /// raises no change notification of its own.
      /// </summary>
      public long Size { get; set; }

      private string sizeInfo;
      public string SizeInfo
      {
          get
          {
              return sizeInfo;
          }
          set
          {
                  SetProperty(ref sizeInfo, value, "SizeInfo");
          }
      }

      private string bookStatusLabel1;
      /// <summary>
      /// First status line, set by UpdateStatus to a download, update-count, up-to-date or expired
      /// text.
      /// </summary>
      public string BookStatusLabel1
      {
          get
          {
              return bookStatusLabel1;
          }
          set
          {
                  SetProperty(ref bookStatusLabel1, value, "BookStatusLabel1");
          }
      }

      private string bookStatusLabel2;
      /// <summary>
      /// Second status line, set by UpdateStatus to either the size label or the currency date
      /// text.
      /// </summary>
      public string BookStatusLabel2
      {
          get
          {
              return bookStatusLabel2;
          }
          set
          {
                  SetProperty(ref bookStatusLabel2, value, "BookStatusLabel2");
          }
      }

      private bool isLoan;
      public bool IsLoan
      {
          get
          {
              return isLoan;
          }
          set
          {
                  SetProperty(ref isLoan, value, "IsLoan");
          }
      }

      private bool showLoanInfo;
      public bool ShowLoanInfo
      {
          get
          {
              return showLoanInfo;
          }
          set
          {
                  SetProperty(ref showLoanInfo, value, "ShowLoanInfo");
          }
      }

      private string loanInfo;
      public string LoanInfo
      {
        get
        {
          return loanInfo;
        }
        set
        {
            SetProperty(ref loanInfo, value, "LoanInfo");
        }
      }

      private int daysRemaining;
      /// <summary>
      /// UpdateStatus treats a negative value as expired. For a loan, 0 shows the due-to-expire
      /// text.
      /// </summary>
      public int DaysRemaining
      {
          get
          {
              return daysRemaining;
          }
          set
          {
                  SetProperty(ref daysRemaining, value, "DaysRemaining");
          }
      }

      private int updateCount;
      /// <summary>
      /// UpdateStatus shows the count in its label only when the count is greater than 1.
      /// </summary>
      public int UpdateCount
      {
          get
          {
              return updateCount;
          }
          set
          {
                  SetProperty(ref updateCount, value, "UpdateCount");
          }
      }

      private string lastUpdateDate;
      public string LastUpdateDate
      {
          get
          {
              return lastUpdateDate;
          }
          set
          {
                  SetProperty(ref lastUpdateDate, value, "LastUpdateDate");
          }
      }

      /// <summary>
      /// Plain auto-property with no change notification. It drives the UpdateStatus switch, the
      /// guards on navigation, and the auto-update checks.
      /// </summary>
      public PublicationStatusEnum PublicationStatus { get; set; }

      private string currentVersion;
      public string Version
      {
          get
          {
              return currentVersion;
          }
          set
          {
                  SetProperty(ref currentVersion, value, "Version");
          }
      }

      private string installedDate;
      public string InstalledDate
      {
          get
          {
              return installedDate;
          }
          set
          {
                  SetProperty(ref installedDate, value, "InstalledDate");
          }
      }

      private string currencyDate;
      public string CurrencyDate
      {
          get
          {
              return currencyDate;
          }
          set
          {
                  SetProperty(ref currencyDate, value, "CurrencyDate");
          }
      }

      private string practiceArea;
      public string PracticeArea
      {
          get
          {
              return practiceArea;
          }
          set
          {
                  SetProperty(ref practiceArea, value, "PracticeArea");
          }
      }

      private string subcategory;
      public string Subcategory
      {
          get
          {
              return subcategory;
          }
          set
          {
                  SetProperty(ref subcategory, value, "Subcategory");
          }
      }

      private string description;
      public string Description
      {
          get
          {
              return description;
          }
          set
          {
                  SetProperty(ref description, value, "Description");
          }
      }

      private bool canShowInfo;
      /// <summary>
      /// True for any status other than NotDownLoaded, as set in UpdateData.
      /// </summary>
      public bool CanShowInfo
      {
          get
          {
              return canShowInfo;
          }
          set
          {
                  SetProperty(ref canShowInfo, value, "CanShowInfo");
          }
      }

      private long localSize;
      public long LocalSize
      {
          get
          {
              return localSize;
          }
          set
          {
                  SetProperty(ref localSize, value, "LocalSize");
          }
      }

      private string localSizeInfo;
      public string LocalSizeInfo
      {
          get
          {
              return localSizeInfo;
          }
          set
          {
                  SetProperty(ref localSizeInfo, value, "LocalSizeInfo");
          }
      }

      private string casesInfo;
      public string CasesInfo
      {
        get
        {
          return casesInfo;
        }
        set
        {
          SetProperty(ref casesInfo, value, "CasesInfo");
        }
      }

      private string guideCardsAdded;
      public string GuideCardsAdded
      {
        get
        {
          return guideCardsAdded;
        }
        set 
        {
          SetProperty(ref guideCardsAdded, value, "GuideCardsAdded");
        }
      }

      private string guideCardsDeleted;
      public string GuideCardsDeleted
      {
        get
        {
          return guideCardsDeleted;
        }
        set 
        {
          SetProperty(ref guideCardsDeleted, value, "GuideCardsDeleted");
        }
      }

      private string guideCardsUpdated;
      public string GuideCardsUpdated
      {
        get
        {
          return guideCardsUpdated;
        }
        set
        {
          SetProperty(ref guideCardsUpdated, value, "GuideCardsUpdated");
        }
      }

      private bool showUpdateBtn;
      public bool ShowUpdateBtn
      {
          get
          {
              return showUpdateBtn;
          }
          set
          {
              SetProperty(ref showUpdateBtn, value, "ShowUpdateBtn");
          }
      }

      private bool showOpenBtn;
      public bool ShowOpenBtn
      {
          get
          {
              return showOpenBtn;
          }
          set
          {
              SetProperty(ref showOpenBtn, value, "ShowOpenBtn");
          }
      }

      private bool expired;
      public bool Expired
      {
          get
          {
              return expired;
          }
          set
          {
              SetProperty(ref expired, value, "Expired");
          }
      }

      private bool isFTC;
      public bool IsFTC
      {
        get
        {
          return isFTC;
        }
        set
        {
          SetProperty(ref isFTC, value, "IsFTC");
        }
      }

      private bool isCT;
      public bool IsCT {
        get {
          return isCT;
        }
        set {
          SetProperty(ref isCT, value, "IsCT");
        }
      }

      private string _CTSummary;
      public string CTSummary {
        get {
          return _CTSummary;
        }
        set {
            SetProperty(ref _CTSummary, value, "CTSummary");
        }
      }

      private bool isTitleSelected;
      public bool IsTitleSelected
      {
        get
        {
          return isTitleSelected;
        }
        set
        {
          SetProperty(ref isTitleSelected, value, "IsTitleSelected");
        }
      }

      private string imageBase64String;
      /// <summary>
      /// Holds whatever PublicationTools.Base64ToImage returns for the publication's string.
      /// </summary>
      public string ImageBase64String
      {
        get
        {
          return imageBase64String;
        }
        set
        {
          SetProperty(ref imageBase64String, value, "ImageBase64String");
        }
      }

        //分组。。。。。
      private PublicationGroupInfo group;
      /// <summary>
      /// OnDownloadSucceeded saves this value and restores it around UpdateData, so a successful
      /// download keeps the group the view model already had.
      /// </summary>
      public PublicationGroupInfo Group
      {
          get
          {
              return group;
          }
          set
          {
              SetProperty(ref group, value, "Group");
          }
      }

      private PublicationGroupDynamicInfo groupDynamicInfo;
      public PublicationGroupDynamicInfo GroupDynamicInfo
      {
          get
          {
              return groupDynamicInfo;
          }
          set 
          {
              SetProperty(ref groupDynamicInfo, value, "GroupDynamicInfo");
          }
      }

      private PublicationCoverModel groupCover;

      public PublicationCoverModel GroupCover
      {
          get { return groupCover; }
          set 
          { 
              SetProperty(ref groupCover, value, "GroupCover");
          }
      }

      //history versioning information
      private string hVSummary;
      public string HVSummary
      {
          get { return hVSummary; }
          set
          {
              SetProperty(ref hVSummary, value, "HVSummary");
          }
      }

      private string hVDateIndicator;
      public string HVDateIndicator
      {
          get { return hVDateIndicator; }
          set
          {
              SetProperty(ref hVDateIndicator, value, "HVDateIndicator");
          }
      }

      private string _DPSI;
      /// <summary>
      /// Its length decides IsStandard. UpdateAutomatically matches a standard code against an
      /// additional code through a leading "N-".
      /// </summary>
      public string DPSI {
        get {
          return _DPSI;
        }
        set {
            SetProperty(ref _DPSI, value, "DPSI");
        }
      }

      private bool isStandard;
      /// <summary>
      /// Set in UpdateData only when DpsiCode has exactly four characters.
      /// </summary>
      public bool IsStandard
      {
          get
          {
              return isStandard;
          }
          set
          {
              SetProperty(ref isStandard, value, "IsStandard");
          }
      }

      private bool isAdditionalTitle;
      public bool IsAdditionalTitle
      {
          get
          {
              return isAdditionalTitle;
          }
          set
          {
              SetProperty(ref isAdditionalTitle, value, "IsAdditionalTitle");
          }
      }

      #endregion


      public PublicationViewModel()
      {
          // The command always passes checkLimitation as true. Only the retry after an OverLimit
          // confirmation passes false.
          DownloadCommand = DelegateCommand.FromAsyncHandler(async () => await Download(true));
          CancelDownloadCommand = new DelegateCommand(CancelDownloadAction);
          DeleteCommand = new DelegateCommand(Delete);
          DeleteGroupCommand = new DelegateCommand(DeleteGroup);
          ClearDownloadErrorCommand = new DelegateCommand(ClearDownloadErrorAction);
          ShowInfoCommand = new DelegateCommand<string>(ShowInfo);
          GotoConentCommand = new DelegateCommand(GotoContentPage);

          // Event subscriptions are made on a thread pool thread. The event aggregator is resolved
          // there on first use.
          Task.Run(() =>
          {
              SubscribeDownloadEvent();
          });
      }

      /// <summary>
      /// 构造函数给类实例的属性赋值
      /// </summary>
      /// <param name="publication"></param>
      public PublicationViewModel(Publication publication):this()
      {
          // The field is assigned directly, without a change notification, because UpdateData
          // returns at once unless the publication's BookId equals the current one.
          this.bookId = publication.BookId;
          UpdateData(publication);
      }

      private void GotoContentPage()
      {   
          // Only a downloaded publication can be opened. An open info window is closed first, then
          // MainRegion navigates to ContentPage and passes this view model under the key
          // "publicationviewModel".
          if (PublicationStatus != PublicationStatusEnum.NotDownLoaded)
          {
              if (MainViewModel.Instance.InfoModelWindow != null)
              {
                  MainViewModel.Instance.InfoModelWindow.Close();
              }
              NavigationParameters p = new NavigationParameters();
              p.Add("publicationviewModel", this);
              ServiceFactory.GetService<IRegionManager>().RequestNavigate("MainRegion", new Uri("ContentPage", UriKind.Relative), p);
          }
      }

      public void ShowInfo(string NavigateFrom)
      {
          // Navigation happens only for downloaded publications. The info page receives this view
          // model together with the support phone and email of the current user's country.
          if (PublicationStatus != PublicationStatusEnum.NotDownLoaded)
          {
              LoginUserDetails user = ZalsaRen.Red.Common.HelpClass.GlobalAccess.Instance.CurrentUserInfo;

              NavigationParameters p = new NavigationParameters();
              // A null origin defaults to "PublicationPage".
              p.Add("showInfoNavigateFrom", NavigateFrom == null ? "PublicationPage" : NavigateFrom);
              p.Add("customerSupportTEL", user.Country.CustomerSupportTEL);
              p.Add("publicationviewModel", this);
              p.Add("customerSupportEmail", user.Country.CustomerSupportEmail);
              ServiceFactory.GetService<IRegionManager>().RequestNavigate("MainRegion", new Uri("PublicaitonInfoPage", UriKind.Relative),p);

          }

      }

      public async Task Download(bool checkLimitation, bool isAutoUpdate=false)
      {
          // The UI flags are reset before the task starts, so the view switches to its progress
          // state at once and the buttons cannot trigger a second start.
          IsDownloading = true;
          DownloadProgressValue = 0;
          DownloadingLabel = "Waiting download";
          ShowBookStatus = true;
          DownloadFailed = false;
          ShowDownloadBtn = false;
          ShowUpdateBtn = false;

          // The token is passed into the download, so Cancel on this source ends the task with a
          // Canceled result.
          tokenSource = new CancellationTokenSource();
          CancellationToken token = tokenSource.Token;

          // Stored before awaiting so other code can observe the running task. Progress updates
          // arrive through DownloadProgressChanged.
          this.DownloadTask = AppServiceBase<PublicationUtil>.Instance.DownloadPublicationByBookId(this.BookId, token, DownloadProgressChanged, checkLimitation);
          // The event is published while the download is still running. This instance also
          // receives it, but it set IsDownloading to true above, so its own UpdateAutomatically
          // handler skips it.
          if(IsStandard||IsAdditionalTitle)//download standard or additional title can update its subscribe title;
          {
              if(this.PublicationStatus==PublicationStatusEnum.NewVersionAvailable||this.PublicationStatus==PublicationStatusEnum.NotDownLoaded)
              {
                  EventAggregator.GetEvent<UpdateAutomaticallyEvent>().Publish(new UpdateAutomaticallyStatue
                      {
                          BookId=this.BookId,
                          DPSI=this.DPSI,
                          IsAdditional=this.IsAdditionalTitle,
                          IsAutoUpdate=isAutoUpdate
                      });
              }
          }
          // IsDownloading is cleared for every outcome before the result is examined.
          DownloadResult result = await this.DownloadTask;
          IsDownloading = false;

          switch (result.DownloadStatus)
          {
              case DownLoadEnum.Succeed:
                  #region download succeed

                  // This instance's OnDownloadSucceeded receives the event, because the BookId
                  // matches, and refreshes itself from result.Publication. DownloadedEvent carries
                  // a null payload.
                  EventAggregator.GetEvent<DownloadSucceedEvent>().Publish(new DownloadStatue { BookId = this.BookId, Book = result.Publication });
                  EventAggregator.GetEvent<DownloadedEvent>().Publish(null);

                  #endregion
                  break;

              case DownLoadEnum.Failed:
                  #region download failed
                  // OnDownloadFailed handles this event to set the failure flag and label, and
                  // then the installation error message is shown.
                  EventAggregator.GetEvent<DownloadFailedEvent>().Publish(new DownloadStatue { BookId = this.BookId });
                  ServiceFactory.GetService<INotificationService>().Info(ZalsaRen.Red.WPF.Module.Properties.Resources.InstallationErrorMsg, ZalsaRen.Red.WPF.Module.Properties.Resources.InstallationErrorHeader);

                      #endregion
                  break;

              case DownLoadEnum.Network_Failed:
                  #region network failed
                  // The same failure handling as a failed install, but with the missing-connection
                  // message.
                  EventAggregator.GetEvent<DownloadFailedEvent>().Publish(new DownloadStatue { BookId = this.BookId });
                  ServiceFactory.GetService<INotificationService>().Info(ZalsaRen.Red.WPF.Module.Properties.Resources.MissingConnectionMsg, ZalsaRen.Red.WPF.Module.Properties.Resources.MissingConnectionHeader);

                      #endregion
                  break;

              case DownLoadEnum.Canceled:
                  // A cancelled download goes through the failure handling but shows no message.
                  EventAggregator.GetEvent<DownloadFailedEvent>().Publish(new DownloadStatue { BookId = this.BookId });
                  break;

              case DownLoadEnum.OverLimit:
                  #region over limit
                  // UpdateStatus runs first so the buttons return now that IsDownloading is false.
                  // If the user confirms, Download runs again with checkLimitation false, and
                  // isAutoUpdate falls back to its default of false.
                  UpdateStatus();
                  if (ServiceFactory.GetService<INotificationService>().Confirm(ZalsaRen.Red.WPF.Module.Properties.Resources.DownloadOverLimitMsg, ZalsaRen.Red.WPF.Module.Properties.Resources.DownloadOverLimitTitle))
                  {
                      await Download(false);
                  }
                  #endregion
                  break;
          }
      }

      public void CancelDownloadAction()
      {
          // Cancels only after the user confirms. The cancel then goes through this instance's own
          // token source.
          bool confirm = ServiceFactory.GetService<INotificationService>().Confirm(ZalsaRen.Red.WPF.Module.Properties.Resources.CancelDownloadMsg, ZalsaRen.Red.WPF.Module.Properties.Resources.CancelDownloadTitle);

          if (confirm)
          {
              CancelDownload(true);
          }
      }

      public void ClearDownloadErrorAction()
      {
        // The flag is cleared before UpdateStatus so the buttons that depend on !DownloadFailed
        // come back.
        DownloadFailed = false;
        UpdateStatus();
      }

      private void CancelDownload(bool status)
      {
          if (tokenSource != null)
          {
              // Passing false to Cancel lets every registered cancellation callback run even if
              // one of them throws.
              tokenSource.Cancel(false);
          }
      }

      public DelegateCommand DownloadCommand { get; private set; }
      public DelegateCommand CancelDownloadCommand { get; private set; }
      public DelegateCommand DeleteCommand { get; private set; }
      public DelegateCommand DeleteGroupCommand { get; private set; }
      public DelegateCommand<string> ShowInfoCommand { get; private set; }
      /// <summary>
      /// Typed as ICommand, unlike the other commands, so callers cannot raise CanExecuteChanged
      /// through it.
      /// </summary>
      public ICommand GotoConentCommand { get; private set; }
      public DelegateCommand ClearDownloadErrorCommand { get; private set; }

      /// <summary>
      /// The task from the most recent Download call. It is null until the first call.
      /// </summary>
      public Task<DownloadResult> DownloadTask { get; private set; }

      /// <summary>
      /// Uses binary units and strict greater-than comparisons, so a value that is exactly on a
      /// boundary drops to the smaller unit. For example, 1024 gives "1024B", 1536 gives "1.50KB",
      /// 1048576 gives "1024.00KB" and 5242880 gives "5.00MB". The decimal separator follows the
      /// current culture.
      /// </summary>
      private String GetSizeLabel(long bytes)
      {
          long bytesPerKilobyte, bytesPerMegabyte;
          decimal amount;
          bytesPerKilobyte = 1024;
          bytesPerMegabyte = bytesPerKilobyte * bytesPerKilobyte;

          if (bytes > bytesPerMegabyte)
          {
              amount = (decimal)bytes / new decimal(bytesPerMegabyte);
              return amount.ToString("0.00") + "MB";
          }
          else if (bytes > bytesPerKilobyte)
          {
              amount = (decimal)bytes / new decimal(bytesPerKilobyte);
              return amount.ToString("0.00") + "KB";
          }
          else
          {
              return bytes + "B";
          }
      }


      public void UpdateData(Publication publication)
      {
          // Data for another book is ignored, so a stray publication cannot overwrite this view
          // model.
          if (this.bookId != publication.BookId)
          {
              return;
          }

          this.Title = publication.Name;
          this.FullTitle = publication.Name;

          this.Author = publication.Author;
          this.CountryCode = publication.CountryCode;
          this.PrimaryColor = publication.ColorPrimary;
          this.SecondaryColor = publication.ColorSecondary;

          this.FontColor = publication.FontColor;

          this.IsLoan = publication.IsLoan;
          this.Size = publication.Size;
          this.SizeInfo = GetSizeLabel(this.Size);
          this.DaysRemaining = publication.DaysRemaining;
          
          
          // Nullable dates become null labels. Dates that are present are formatted with
          // ToCustomString, and the same applies to the installed and currency dates below.
          if  (publication.LastUpdatedDate == null)
              this.LastUpdateDate = null;
          else
              this.LastUpdateDate = publication.LastUpdatedDate.Value.ToCustomString();
          this.UpdateCount = publication.UpdateCount;
          this.PublicationStatus = publication.PublicationStatus;
          this.Version = publication.CurrentVersion.ToString();
          
          if (publication.InstalledDate == null)
              this.InstalledDate = null;
          else          
              this.InstalledDate = publication.InstalledDate.Value.ToCustomString();

          if (publication.CurrencyDate == null)
              this.CurrencyDate = null;
          else
              this.CurrencyDate = publication.CurrencyDate.Value.ToCustomString();

          this.PracticeArea = publication.PracticeArea;
          this.Subcategory = publication.SubCategory;
          this.DPSI = publication.DpsiCode;
          this.GuideCardsAdded = PublicationExtention.GetAddedGuideCards(publication);
          this.GuideCardsDeleted = PublicationExtention.GetDeletedGuideCards(publication);
          this.GuideCardsUpdated = PublicationExtention.GetUpdatedGuideCards(publication);
          this.Description = publication.Description; 
          // Info can be shown for any status other than NotDownLoaded.
          this.CanShowInfo = publication.PublicationStatus != PublicationStatusEnum.NotDownLoaded;

          this.LocalSize = publication.LocalSize;
          this.LocalSizeInfo = GetSizeLabel(this.LocalSize);
          

          // UpdateStatus reads DaysRemaining, PublicationStatus, UpdateCount, CurrencyDate,
          // SizeInfo and IsLoan, so all of them must be assigned before this call.
          UpdateStatus();
          this.IsFTC = publication.IsFTC;
          this.IsCT = publication.IsCTTitle;
          this.CTSummary = publication.CTSummary;
          this.HVSummary = publication.HVSummary;
          this.HVDateIndicator = publication.HVDateIndicator;
          //format full title hv indicator;
          if(!string.IsNullOrEmpty(HVDateIndicator))
          {
              Title = FullTitle.Replace(HVDateIndicator, string.Empty);
              if(Title.Trim()[0] == ':')
              {
                  Title = Title.Trim().Remove(0, 1).Trim();
              }
          }
          
          // Overwrites the group. OnDownloadSucceeded restores the previous value afterwards.
          this.Group = publication.Group;
          this.ImageBase64String = ZalsaRen.Red.WPF.Module.Infrastructure.Helper.PublicationTools.Base64ToImage(publication.ImageBase64String);
          // For example, a four-character code marks a standard title, while any longer or shorter
          // code does not.
          this.IsStandard = publication.DpsiCode.Length == 4;
          this.IsAdditionalTitle = publication.IsAdditionalTitle;
      }

      private void UpdateStatus()
      {
          // A non-negative DaysRemaining means the publication is still valid, and the buttons
          // follow the status. A negative value takes the expired branch further down.
          if (DaysRemaining >= 0)
          {
              Expired = false;

              if (!IsDownloading)
              {
                  // After a failure, the status area and every action button in this switch stay
                  // hidden until the error is cleared.
                  ShowBookStatus = !(DownloadFailed);

                  switch (PublicationStatus)
                  {
                      case PublicationStatusEnum.NotDownLoaded:
                          ShowDownloadBtn = !DownloadFailed;
                          BookStatusLabel1 = Properties.Resources.DownloadText;
                          BookStatusLabel2 = SizeInfo;
                          ShowOpenBtn = false;
                          ShowUpdateBtn = false;
                          break;

                      case PublicationStatusEnum.NewVersionAvailable:
                          ShowDownloadBtn = !DownloadFailed;
                          // For example, 3 updates gives "3" followed by UpdatesAvailableText,
                          // while 1 or 0 gives the single-update text.
                          BookStatusLabel1 = (updateCount > 1) ? updateCount + Properties.Resources.UpdatesAvailableText : Properties.Resources.OneUpdateAvailableText;
                          BookStatusLabel2 = Properties.Resources.CurrencyDateText + this.CurrencyDate;
                          ShowUpdateBtn = !DownloadFailed;
                          ShowOpenBtn = false;
                          break;

                      case PublicationStatusEnum.NoUpdateAvailable:
                          BookStatusLabel1 = Properties.Resources.UpToDateText;
                          BookStatusLabel2 = Properties.Resources.CurrencyDateText + this.CurrencyDate;
                          ShowDownloadBtn = false;
                          ShowOpenBtn = !DownloadFailed;
                          ShowUpdateBtn = false;
                          break;
                  }
              }
              else
              {
                  // While downloading, the progress display takes the place of the status area.
                  ShowBookStatus = false;
                  DownloadFailed = false;
              }

              if (IsLoan)
              {
                  ShowLoanInfo = true;
                  // For example, 0 days gives the due-to-expire text, 5 days gives "5" followed by
                  // DaysRemainingText, and 1 day gives the one-day text.
                  LoanInfo = (DaysRemaining == 0) ? Properties.Resources.DueToExpireText : ((DaysRemaining > 1) ? DaysRemaining + Properties.Resources.DaysRemainingText : Properties.Resources.OneDayRemainingText);
              }
              else
                  ShowLoanInfo = false;
          }
          else
          {
              // In the expired state, any download or failure display is forced off and the open
              // button is shown.
              ShowOpenBtn = true;
              ShowBookStatus = true;
              IsDownloading = false;
              DownloadFailed = false;
              Expired = true;
              ShowUpdateBtn = false;

              // A book that was never downloaded can still be downloaded, so Expired is switched
              // back to false and the size is shown instead of the expired text.
              if (PublicationStatus == PublicationStatusEnum.NotDownLoaded)
              {
                  ShowDownloadBtn = true;
                  Expired = false;
                  BookStatusLabel1 = Properties.Resources.DownloadText;
                  BookStatusLabel2 = SizeInfo;
              }
              else
              {
                  ShowDownloadBtn = false;
                  BookStatusLabel1 = Properties.Resources.ExpiredText;
                  BookStatusLabel2 = Properties.Resources.CurrencyDateText + this.CurrencyDate;
              }
          }
      }

      private void SubscribeDownloadEvent()
      {
          // Each registration is made only if the handler is not already present, so a second call
          // for this instance adds no duplicates. Prism subscriptions keep weak references by
          // default.
          if (!EventAggregator.GetEvent<DownloadSucceedEvent>().Contains(OnDownloadSucceeded))
          {
              EventAggregator.GetEvent<DownloadSucceedEvent>().Subscribe(OnDownloadSucceeded);
          }
          if (!EventAggregator.GetEvent<DownloadFailedEvent>().Contains(OnDownloadFailed))
          {
              EventAggregator.GetEvent<DownloadFailedEvent>().Subscribe(OnDownloadFailed);
          }
          if (!EventAggregator.GetEvent<CancelDownloadEvent>().Contains(CancelDownload))
          {
              EventAggregator.GetEvent<CancelDownloadEvent>().Subscribe(CancelDownload);
          }
          if(!EventAggregator.GetEvent<UpdateAutomaticallyEvent>().Contains(UpdateAutomatically))
          {
              EventAggregator.GetEvent<UpdateAutomaticallyEvent>().Subscribe(UpdateAutomatically);
          }

      }

      private void Delete()
      {
          // Deletes only after confirmation, and then publishes PublicationDeletedEvent with the
          // BookId so other views can remove this entry.
          bool confirm = ServiceFactory.GetService<INotificationService>().Confirm(ZalsaRen.Red.WPF.Module.Properties.Resources.DeletePublicationAlertMsg, ZalsaRen.Red.WPF.Module.Properties.Resources.DeletePublicationAlertTitle);

          if (confirm)
          {
              AppServiceBase<PublicationUtil>.Instance.DeletePublicationByUser(this.BookId);
              EventAggregator.GetEvent<PublicationDeletedEvent>().Publish(this.BookId);
          }
       }

      private void DeleteGroup()
      {
          // Requires Group to be set, because its GroupID is used both for the deletion and for
          // the published GroupDeletedEvent.
          bool confirm = ServiceFactory.GetService<INotificationService>().Confirm(ZalsaRen.Red.WPF.Module.Properties.Resources.DeletePublicationAlertMsg, ZalsaRen.Red.WPF.Module.Properties.Resources.DeleteGroupAlertTitle);

          if (confirm)
          {
              AppServiceBase<PublicationUtil>.Instance.DeletePublicationGroup(this.Group.GroupID);
              EventAggregator.GetEvent<GroupDeletedEvent>().Publish(this.Group.GroupID);
          }
      }

      private void OnDownloadSucceeded(DownloadStatue statue)
      {
          // Every instance receives the event, and only the one with the same BookId reacts.
          if (statue.BookId == this.BookId)
          {
              this.IsDownloading = false;

              // The status is set before UpdateData, which then replaces it with the status of the
              // new publication.
              this.PublicationStatus = PublicationStatusEnum.NoUpdateAvailable;

              // The group is saved here and restored after UpdateData, so it survives the
              // overwrite from statue.Book.
              var group = this.Group;
              UpdateData(statue.Book);
              this.Group = group;
          }
      }

      private void OnDownloadFailed(DownloadStatue statue)
      {
          if (statue.BookId == this.BookId)
          {
              this.IsDownloading = false;
              // The flag is set before UpdateStatus so that UpdateStatus hides the status area and
              // the buttons.
              this.DownloadFailed = true;
              this.UpdateStatus();
              // A book that was never downloaded gets the download-failed text, and any other
              // status gets the update-failed text.
              DownloadFailedLabel = (this.PublicationStatus == PublicationStatusEnum.NotDownLoaded) ? Properties.Resources.DownloadFailedMsg : Properties.Resources.UpdateFailedMsg;
            
          }
      }

     
      private void CancelDownload(int id)
      {
          // Handles cancel requests sent by BookId from elsewhere, and ignores requests meant for
          // other books.
          if (tokenSource != null && id == this.BookId)
          {
              tokenSource.Cancel(false);
          }
      }

      public void InitialDownloadStatue(DownloadStatue statue)
      {
          if (statue.BookId == this.BookId)
          {
              // Puts the view into the downloading state without starting a download. Unlike
              // Download, it hides the status area.
              this.IsDownloading = true;
              this.DownloadProgressValue = 0;
              this.DownloadingLabel = "Waiting download";
              this.ShowBookStatus = false;
              this.DownloadFailed = false;
              ShowDownloadBtn = false;
              ShowUpdateBtn = false;
          }

      }
     
           //update title automatically
      private async void UpdateAutomatically(UpdateAutomaticallyStatue statue)
      {
          // Acts only when this title itself needs a download or update and is not downloading
          // already.
          if ((this.PublicationStatus == PublicationStatusEnum.NewVersionAvailable || this.PublicationStatus == PublicationStatusEnum.NotDownLoaded) && !this.IsDownloading)
          {

              // Builds the partner code to compare against. If the event comes from an additional
              // title and this one is standard, "AB12" becomes "N-AB12". If the event comes from a
              // standard title and this one is additional, "N-AB12" becomes "AB12" by dropping the
              // first two characters.
              String dpsi = string.Empty;
              if(statue.IsAdditional&&this.IsStandard)
              {
                  dpsi = "N-"+this.DPSI;
              }
              else if(!statue.IsAdditional&&this.isAdditionalTitle)
              {
                  dpsi =this.DPSI.Substring(2);
              }
              // The codes must match, and PublicationUtil must report both books as being in the
              // same group.
              if (dpsi==statue.DPSI && AppServiceBase<PublicationUtil>.Instance.IsInSameGroup(statue.BookId, this.BookId,null))
              {
                  
                  bool isSettingAutoUpdate = IsCurrentUserSettingAutoUpdate();

                  // The prompt appears only when the user has no auto-update setting and the
                  // triggering download was started by hand. ShowDialog blocks until the dialog
                  // closes, and the download follows either way.
                  if (!isSettingAutoUpdate && !statue.IsAutoUpdate)
                  {
                      AutomaticallyDialog = new UpdateAutomaticallyDialog(this.FullTitle,this.PublicationStatus==PublicationStatusEnum.NewVersionAvailable);
                      AutomaticallyDialog.Owner = Application.Current.MainWindow;
                      AutomaticallyDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                      AutomaticallyDialog.ShowDialog();
                  }
                      // Passing isAutoUpdate as true means any event this download publishes in
                      // turn suppresses the prompt on its partner.
                      await Download(true,true);
                 
              }

          }
      }

      //check user in setting file;

      private bool IsCurrentUserSettingAutoUpdate()
      {
          // Reads the auto-update XML under the local data folder of the app's external root path.
          // It returns true when any entry has a UserName equal to the current user's Email and
          // AutoUpdate set. The comparison is case-sensitive, and a null list gives false.
          LoginUserDetails user = ZalsaRen.Red.Common.HelpClass.GlobalAccess.Instance.CurrentUserInfo;
        
          String localDataPath=Path.Combine(GlobalAccess.DirectoryService.GetAppExternalRootPath(),ConstantString.LocalDataFolder);

          String userPath = Path.Combine(localDataPath, ConstantString.AutoUpdateXml);

          XmlSerialization<UserAutoUpdateTitleSetting> xml = new XmlSerialization<UserAutoUpdateTitleSetting>(userPath);

          List<UserAutoUpdateTitleSetting>  lists= xml.XmlDeserialize();

          if(lists!=null)
          {
              return lists.Exists(x => x.UserName.Equals(user.Email) && x.AutoUpdate);
          }
          return false;
      }


      protected IEventAggregator EventAggregator
      {
          get
          {
              // Resolved from the IoC container on first access and then cached in the field.
              return eventAggregator ?? (eventAggregator = ZalsaRen.Red.Common.HelpClass.IoCContainer.Instance.ResolveInterface<IEventAggregator>());
          }
      }
      private void DownloadProgressChanged(int percent, long receivedBytes)
      {
          this.DownloadProgressValue = percent;
          // Below 90 percent the label shows received bytes against the total size. For example,
          // 2621440 bytes of "5.00MB" gives "2.50MB of 5.00MB". From 90 percent on, the label
          // switches to "Installing...".
          if (percent < 90)
          {
              this.DownloadingLabel = GetSizeLabel(receivedBytes) + " of " + this.SizeInfo;
          }
          else
          {
              this.DownloadingLabel = "Installing...";
          }
      }
    }
}
