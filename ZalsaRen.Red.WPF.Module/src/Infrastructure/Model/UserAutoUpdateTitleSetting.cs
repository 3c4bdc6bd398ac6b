/*
 * Stores a user name with that user's auto update flag. The properties are plain backing-field
 * wrappers that raise no change notifications, so nothing is told when a value changes.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    /// <summary>
    /// save user auto update setting
    /// </summary>
    public class UserAutoUpdateTitleSetting
    {
        private string userName;
        private bool autoUpdate;

        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
            }
        }
        public bool AutoUpdate
        {
            get
            {
                return autoUpdate;
            }
            set
            {
                autoUpdate = value;
            }
        }
    }
}
