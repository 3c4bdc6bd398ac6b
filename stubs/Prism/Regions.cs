// A stand-in for Prism 5 (Microsoft.Practices.Prism.Regions), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Holds the regions the shell declares, by name.
    /// </summary>
    public interface IRegionManager
    {
        /// <summary>
        /// The regions by name; the indexer throws <see cref="KeyNotFoundException"/> for an unknown name.
        /// </summary>
        IReadOnlyDictionary<string, IRegion> Regions { get; }
    }

    /// <summary>
    /// A place in the shell that shows one active view at a time.
    /// </summary>
    public interface IRegion
    {
        /// <summary>
        /// The active view, or nothing.
        /// </summary>
        IEnumerable<object> ActiveViews { get; }

        /// <summary>
        /// Stops showing <paramref name="view"/> when it is the active view, and drops it unless it is kept alive.
        /// </summary>
        /// <param name="view">The view to deactivate.</param>
        void Deactivate(object view);
    }

    /// <summary>
    /// Implemented by a view or its DataContext to take part in navigation.
    /// </summary>
    public interface INavigationAware
    {
        /// <summary>
        /// Called after the view has been shown by a navigation.
        /// </summary>
        /// <param name="navigationContext">The navigation's parameters.</param>
        void OnNavigatedTo(NavigationContext navigationContext);

        /// <summary>
        /// Tells whether this existing view may be reused for the navigation.
        /// </summary>
        /// <param name="navigationContext">The navigation's parameters.</param>
        /// <returns>True to reuse it.</returns>
        bool IsNavigationTarget(NavigationContext navigationContext);

        /// <summary>
        /// Called on the active view before a navigation away from it.
        /// </summary>
        /// <param name="navigationContext">The navigation's parameters.</param>
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>
    /// Implemented by a view or its DataContext to say whether the region keeps the view once it is inactive.
    /// </summary>
    public interface IRegionMemberLifetime
    {
        /// <summary>
        /// False to drop the view from its region when it stops being active.
        /// </summary>
        bool KeepAlive { get; }
    }

    /// <summary>
    /// Parameters passed with a navigation, by key.
    /// </summary>
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// The value of the first entry with <paramref name="key"/>, or null when there is none.
        /// </summary>
        /// <param name="key">The key.</param>
        public object this[string key]
        {
            get
            {
                return entries.FirstOrDefault(e => e.Key == key).Value;
            }
        }

        /// <summary>
        /// Adds an entry.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(string key, object value)
        {
            entries.Add(new KeyValuePair<string, object>(key, value));
        }

        /// <inheritdoc />
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// What a navigation passes to the views it concerns.
    /// </summary>
    public class NavigationContext
    {
        internal NavigationContext(NavigationParameters parameters)
        {
            Parameters = parameters;
        }

        /// <summary>
        /// The navigation's parameters (empty when none were given).
        /// </summary>
        public NavigationParameters Parameters { get; }
    }

    /// <summary>
    /// The region manager, and the attached property that turns a ContentControl into a region.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        /// <summary>
        /// Names the region a ContentControl hosts; setting it registers the region with the application's region manager.
        /// </summary>
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();

        /// <inheritdoc />
        public IReadOnlyDictionary<string, IRegion> Regions
        {
            get { return regions; }
        }

        /// <summary>
        /// Sets the region name on a ContentControl.
        /// </summary>
        /// <param name="regionTarget">The ContentControl.</param>
        /// <param name="regionName">The region's name.</param>
        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (RegionManager)ServiceLocator.Current.GetInstance<IRegionManager>();
            manager.regions.Add((string)e.NewValue, new Region((ContentControl)d));
        }
    }

    /// <summary>
    /// Navigation by view name: the view is the one registered in the container under that name.
    /// </summary>
    public static class RegionManagerExtensions
    {
        /// <summary>
        /// Shows in the region the view registered under the name <paramref name="source"/> gives.
        /// </summary>
        /// <param name="regionManager">The region manager.</param>
        /// <param name="regionName">The region's name; nothing happens when there is no such region.</param>
        /// <param name="source">A relative URI holding the view's name.</param>
        public static void RequestNavigate(this IRegionManager regionManager, string regionName, Uri source)
        {
            RequestNavigate(regionManager, regionName, source, new NavigationParameters());
        }

        /// <summary>
        /// Shows in the region the view registered under the name <paramref name="source"/> gives, with parameters.
        /// </summary>
        /// <param name="regionManager">The region manager.</param>
        /// <param name="regionName">The region's name; nothing happens when there is no such region.</param>
        /// <param name="source">A relative URI holding the view's name.</param>
        /// <param name="navigationParameters">Parameters the views read from their NavigationContext.</param>
        public static void RequestNavigate(this IRegionManager regionManager, string regionName, Uri source, NavigationParameters navigationParameters)
        {
            if (regionManager.Regions.TryGetValue(regionName, out IRegion region))
            {
                ((Region)region).Navigate(source.OriginalString, navigationParameters ?? new NavigationParameters());
            }
        }
    }

    /// <summary>
    /// A region hosted by a ContentControl: its views by the name they were navigated to, and the active one.
    /// </summary>
    internal sealed class Region : IRegion
    {
        private readonly ContentControl host;
        private readonly List<KeyValuePair<string, object>> views = new List<KeyValuePair<string, object>>();
        private object activeView;

        public Region(ContentControl host)
        {
            this.host = host;
        }

        public IEnumerable<object> ActiveViews
        {
            get { return activeView == null ? new object[0] : new[] { activeView }; }
        }

        public void Deactivate(object view)
        {
            if (activeView == view)
            {
                SetActive(null);
            }
        }

        /// <summary>
        /// Tells the active view it is left, reuses a view of that name that accepts the navigation or
        /// resolves a new one, shows it and tells it it was navigated to.
        /// </summary>
        public void Navigate(string viewName, NavigationParameters parameters)
        {
            var context = new NavigationContext(parameters);
            if (activeView != null)
            {
                ForViewAndModel<INavigationAware>(activeView, n => n.OnNavigatedFrom(context));
            }

            object view = views.Where(v => v.Key == viewName).Select(v => v.Value).FirstOrDefault(v => IsNavigationTarget(v, context));
            if (view == null)
            {
                view = ServiceLocator.Current.GetInstance<object>(viewName);
                views.Add(new KeyValuePair<string, object>(viewName, view));
            }

            SetActive(view);
            ForViewAndModel<INavigationAware>(view, n => n.OnNavigatedTo(context));
        }

        private void SetActive(object view)
        {
            object previous = activeView;
            if (previous == view)
            {
                return;
            }

            activeView = view;
            host.Content = view;
            if (previous != null && !KeepAlive(previous))
            {
                views.RemoveAll(v => v.Value == previous);
            }
        }

        private static bool IsNavigationTarget(object view, NavigationContext context)
        {
            bool target = true;
            ForViewAndModel<INavigationAware>(view, n => target = target && n.IsNavigationTarget(context));
            return target;
        }

        private static bool KeepAlive(object view)
        {
            var lifetime = view as IRegionMemberLifetime ?? (view as FrameworkElement)?.DataContext as IRegionMemberLifetime;
            return lifetime == null || lifetime.KeepAlive;
        }

        private static void ForViewAndModel<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
            {
                action(viewAsT);
            }

            if ((view as FrameworkElement)?.DataContext is T modelAsT)
            {
                action(modelAsT);
            }
        }
    }
}
