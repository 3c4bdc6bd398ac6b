using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.Common.Interface
{
    /// <summary>
    /// The device the app runs on, as reported to the service.
    /// </summary>
    public interface IDevice
    {
        /// <summary>The device id.</summary>
        string GetDeviceID();

        /// <summary>The operating system.</summary>
        string GetDeviceOS();

        /// <summary>The kind of device.</summary>
        DeviceTypeEnum GetDeviceType();

        /// <summary>The app version as "Major.Minor.Build".</summary>
        string GetEreaderVersion();

        /// <summary>The device name, or null.</summary>
        string GetDeviceName();
    }
}
