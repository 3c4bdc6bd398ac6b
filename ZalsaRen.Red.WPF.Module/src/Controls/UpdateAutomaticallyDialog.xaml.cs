using System.Collections.Generic;
using System.IO;
using System.Windows;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;

namespace ZalsaRen.Red.WPF.Module.Controls
{
    /// <summary>
    /// Tells the user that a linked title is downloaded or updated with the one they chose, and lets them have
    /// linked titles updated automatically from now on. That choice is saved per user in
    /// LocalData/UserAutoUpdateSetting.xml, which PublicationViewModel reads before showing this dialog.
    /// </summary>
    public partial class UpdateAutomaticallyDialog : WindowBase
    {
        /// <summary>
        /// Builds the dialog for one linked title.
        /// </summary>
        /// <param name="title">The linked title's full title.</param>
        /// <param name="isUpdate">True when the linked title gets an update, false when it is downloaded.</param>
        public UpdateAutomaticallyDialog(string title, bool isUpdate)
        {
            InitializeComponent();
            Title = isUpdate ? Properties.Resources.PublicationUpdateTitle : Properties.Resources.DownloadText;
            messageText.Text = string.Format(isUpdate
                ? "\"{0}\" is linked to this loose-leaf and will be updated with it."
                : "\"{0}\" is linked to this loose-leaf and will be downloaded with it.", title);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (alwaysCheckBox.IsChecked == true)
            {
                SaveAutoUpdateSetting(GlobalAccess.Instance.CurrentUserInfo);
            }
            Close();
        }

        /// <summary>
        /// Replaces the user's row in the shared setting file with one that turns automatic updates on.
        /// </summary>
        private static void SaveAutoUpdateSetting(LoginUserDetails user)
        {
            string path = Path.Combine(GlobalAccess.DirectoryService.GetAppExternalRootPath(), ConstantString.LocalDataFolder, ConstantString.AutoUpdateXml);
            XmlSerialization<UserAutoUpdateTitleSetting> xml = new XmlSerialization<UserAutoUpdateTitleSetting>(path);
            List<UserAutoUpdateTitleSetting> settings = xml.XmlDeserialize() ?? new List<UserAutoUpdateTitleSetting>();
            settings.RemoveAll(x => x.UserName == user.Email);
            settings.Add(new UserAutoUpdateTitleSetting { UserName = user.Email, AutoUpdate = true });
            xml.XmlSerilize(settings);
        }
    }
}
