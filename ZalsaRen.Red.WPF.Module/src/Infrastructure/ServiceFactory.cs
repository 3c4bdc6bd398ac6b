using CommonServiceLocator;

namespace ZalsaRen.Red.WPF.Module.Infrastructure
{
    /// <summary>
    /// Retrieve service in global
    /// </summary>
    public class ServiceFactory
    {
        /// <summary>
        /// Get services base on service interface.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetService<T>()
        {
            // Resolves from whatever locator is current, so it only works after the container has
            // been set as the service locator.
            return ServiceLocator.Current.GetInstance<T>();
        }
    }
}
