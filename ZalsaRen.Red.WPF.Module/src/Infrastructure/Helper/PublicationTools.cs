/*
 * Turns base64 image text into a cached file on disk. It also maps a group cover response into the
 * model the UI uses, with the image replaced by that file's path.
 */
using System.Security.Cryptography;
using System.Text;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.Helper
{
    using System;
    using System.IO;
    using ZalsaRen.Red.Common.Business;
    using ZalsaRen.Red.Common.BusinessModel;
    using static ZalsaRen.Red.Common.HelpClass.GlobalAccess;
    using System.Windows;
    using ZalsaRen.Red.WPF.Module.ViewModels;

    public static class PublicationTools
    {
        //according the base64 string to create a picture,and return the full name
        public static string Base64ToImage(string base64)
        {
            string full_name = string.Empty;
            // Null or empty input returns an empty string and touches no file.
            if (!string.IsNullOrEmpty(base64))
            {
                using var md5CryptoService = new MD5CryptoServiceProvider();
                var hashBytes = md5CryptoService.ComputeHash(Encoding.Default.GetBytes(base64));
                // The file name is the MD5 of the base64 text, written as 32 uppercase hex digits
                // without dashes, so the same image text always maps to the same file.
                var md5_hash = BitConverter.ToString(hashBytes).Replace("-", "");
                var basePath = Path.Combine(DirectoryService.GetAppExternalRootPath(), ConstantString.LocalDataFolder);
                if (!Directory.Exists(basePath))
                {
                    Directory.CreateDirectory(basePath);
                }
                full_name = Path.Combine(basePath, md5_hash);

                // An existing file is reused without decoding, so invalid base64 throws
                // FormatException only when no file with that name exists yet.
                if (!File.Exists(full_name))
                {
                    byte[] image = Convert.FromBase64String(base64);
                    using (FileStream fs = File.Create(full_name))
                    {
                        fs.Write(image, 0, image.Length);
                        fs.Flush();
                    }
                }
            }
            return full_name;
        }

        /// <summary>
        /// Convert GroupCoverResponse to PublicationCoverModel
        /// </summary>
        internal static PublicationCoverModel ConvertToPublicationCoverModel(this int id, GroupType type, GroupCoverResponse model)
        {
            // The int being extended becomes GroupId. The cover image is written to disk here
            // through Base64ToImage, so this call can perform file I/O.
            return new PublicationCoverModel
            {
                GroupId = id,
                Type = type,
                GroupName = model.GroupName,
                ImageBase64String = Base64ToImage(model.ImageBase64String),
                PrimaryColor = model.ColorPrimary,
                SecondaryColor = model.ColorSecondary,
                FontColor = model.FontColor
            };
        }
    }
}
