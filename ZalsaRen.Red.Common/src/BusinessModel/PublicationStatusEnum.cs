namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The state of a title on this device. Spellings used by other versions are aliases of one state.
    /// </summary>
    public enum PublicationStatusEnum
    {
        /// <summary>Held by the account but never downloaded here.</summary>
        NotDownLoaded,
        /// <summary>Alias of <see cref="NotDownLoaded"/>.</summary>
        Download = NotDownLoaded,
        /// <summary>Downloaded, and a newer version is available.</summary>
        NewVersionAvailable,
        /// <summary>Alias of <see cref="NewVersionAvailable"/>.</summary>
        NEW_VERSION_AVAILABLE = NewVersionAvailable,
        /// <summary>Alias of <see cref="NewVersionAvailable"/>.</summary>
        Current = NewVersionAvailable,
        /// <summary>Downloaded and up to date.</summary>
        NoUpdateAvailable,
        /// <summary>Deleted from this device.</summary>
        Deleted,
        /// <summary>Alias of <see cref="Deleted"/>.</summary>
        Ready = Deleted,
        /// <summary>A download is in progress.</summary>
        Downloading,
        /// <summary>Linked to another title and not opened on its own.</summary>
        Linked,
        /// <summary>No longer held by the account.</summary>
        NotPurchased
    }
}
