namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    using ZalsaRen.Red.Common.BusinessModel;
    using Microsoft.Practices.Prism.Mvvm;
    using System;

    /// <summary>
    /// PublicationCoverModel
    /// </summary>
    public class PublicationCoverModel : BindableBase
    {
        #region Define Private Variable

        /// <summary>
        /// Identifies the group this cover belongs to; it is matched against a publication's
        /// Group.GroupID when covers are attached to titles.
        /// </summary>
        private int groupId;
        private GroupType type;
        private string groupName;
        /// <summary>
        /// Cover image carried as a Base64 string rather than decoded image data, so the view has
        /// to convert it before display.
        /// </summary>
        private string imageBase64String;
        /// <summary>
        /// The three colour values are held as plain strings and are not parsed or checked here;
        /// their format is whatever the producer supplies.
        /// </summary>
        private string primaryColor;
        private string secondaryColor;
        private string fontColor;

        #endregion

        #region Define Public Variable

        /// <summary>
        /// Gets or sets the Group Id
        /// </summary>
        public int GroupId
        {
            get
            {
                return groupId;
            }

            set
            {
                // SetProperty raises PropertyChanged only when the value actually differs, so
                // assigning the same group id again does not refresh bindings.
                SetProperty(ref groupId, value);
            }
        }

        /// <summary>
        /// Gets or sets the Type
        /// </summary>
        public GroupType Type
        {
            get
            {
                return type;
            }

            set
            {
                SetProperty(ref type, value);
            }
        }

        /// <summary>
        /// Gets or sets the Group Name
        /// </summary>
        public string GroupName
        {
            get
            {
                return groupName;
            }

            set
            {
                SetProperty(ref groupName, value);
            }
        }

        /// <summary>
        /// Gets or sets the Image
        /// </summary>
        public string ImageBase64String
        {
            get
            {
                return imageBase64String;
            }

            set
            {
                SetProperty(ref imageBase64String, value);
            }
        }

        /// <summary>
        /// Gets or sets the Primary Color
        /// </summary>
        public string PrimaryColor
        {
            get
            {
                return primaryColor;
            }

            set
            {
                SetProperty(ref primaryColor, value);
            }
        }

        /// <summary>
        /// Gets or sets the Secondary Color
        /// </summary>
        public string SecondaryColor
        {
            get
            {
                return secondaryColor;
            }

            set
            {
                SetProperty(ref secondaryColor, value);
            }
        }

        /// <summary>
        /// Gets or sets the Font Color
        /// </summary>
        public string FontColor
        {
            get
            {
                return fontColor;
            }

            set
            {
                SetProperty(ref fontColor, value);
            }
        }

        #endregion
    }
}
