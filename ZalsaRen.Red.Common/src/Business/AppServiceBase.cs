using System;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// Base of every Util: one lazily created instance per Util type.
    /// </summary>
    public abstract class AppServiceBase<T> where T : class, new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());

        /// <summary>The one instance of T.</summary>
        public static T Instance => instance.Value;
    }
}
