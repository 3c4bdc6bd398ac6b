/*
 * Opens WPF windows of a caller-chosen WindowBase subtype, either non-modal or modal, and can hand
 * them a BaseContext. Every method only queues its work with Dispatcher.BeginInvoke, so it returns
 * at once from any thread and the window is built later on the UI thread. Each queued action
 * creates the window by reflection, hides it from the taskbar and makes
 * ControlHelper.GetTopWindow() its owner before showing it. The variants differ in two ways:
 * whether the context goes into the constructor or onto DataContext, and whether Show or
 * ShowDialog is used.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Dialog
{
    using System;
    using System.Windows;
    using ZalsaRen.Red.WPF.Module.Controls;
    using ZalsaRen.Red.WPF.Module;
    using ZalsaRen.Red.WPF.Module.Infrastructure;
    using ZalsaRen.Red.WPF.Module.Infrastructure.ControlCore;
    using ZalsaRen.Red.WPF.Module.Infrastructure.Model;

    #region Class

    public class DialogService: IDialogService
    {
        /// <summary>
        /// 显示目标窗口
        /// </summary>
        /// <typeparam name="T">源窗口</typeparam>
        public void ShowDialog<T>() where T : WindowBase
        {
            // BeginInvoke is asynchronous, so the caller never gets the window instance and cannot
            // wait for it to open.
            Application.Current.Dispatcher.BeginInvoke(
                        new Action(
                             () =>
                             {
                                // T needs a public parameterless constructor; if it has none,
                                // CreateInstance throws inside the dispatcher callback, not in the
                                // caller.
                                T window = (T)Activator.CreateInstance(typeof(T));
                                window.ShowInTaskbar = false;
                                // With Owner set, the new window stays above the current top
                                // window and is closed and minimized along with it.
                                window.Owner = ControlHelper.GetTopWindow();
                                window.Show();
                             }));
        }

        /// <summary>
        /// 显示目标窗口
        /// </summary>
        /// <typeparam name="T">源窗口</typeparam>
        public void ShowDialogWithParam<T, TData>(BaseContext<TData> dataContext) where T : WindowBase
        {
            // Here dataContext is passed to the constructor, so T needs a public constructor that
            // accepts a BaseContext<TData>; CreateInstance picks it by argument type and throws
            // MissingMethodException when none matches.
            Application.Current.Dispatcher.BeginInvoke(
                        new Action(
                             () =>
                             {
                                 //1. get target window type
                                 Type targetWindowType = typeof(T);
                                 //2. create an instance of target window
                                 var window = (T)Activator.CreateInstance(targetWindowType, dataContext);
                                 window.ShowInTaskbar = false;
                                 window.Owner = ControlHelper.GetTopWindow();
                                 window.Show();
                             }));
        }

        /// <summary>
        /// 以模态方式打开窗口且传参,打开后无法做其他操作
        /// </summary>
        /// <typeparam name="T">源窗口</typeparam>
        public void ShowDialogModelWithParam<T, TData>(BaseContext<TData> dataContext) where T : WindowBase
        {
            Application.Current.Dispatcher.BeginInvoke(
                        new Action(
                             () =>
                             {
                                 //1. get target window type
                                 Type targetWindowType = typeof(T);
                                 //2. create an instance of target window
                                 var window = (T)Activator.CreateInstance(targetWindowType, dataContext);
                                 window.ShowInTaskbar = false;
                                 window.Owner = ControlHelper.GetTopWindow();
                                 // ShowDialog blocks inside the dispatcher callback until the
                                 // window closes. It runs a nested message loop on the UI thread;
                                 // the original caller has already returned.
                                 window.ShowDialog();
                             }));
        }

        /// <summary>
        /// 显示目标窗口
        /// </summary>
        /// <typeparam name="T">源窗口</typeparam>
        public void ShowDialog<T, TData>(BaseContext<TData> dataContext) where T : WindowBase
        {
            Application.Current.Dispatcher.BeginInvoke(
                        new Action(
                             () =>
                             {
                                T window = (T)Activator.CreateInstance(typeof(T));
                                window.ShowInTaskbar = false;
                                window.Owner = ControlHelper.GetTopWindow();
                                // The context is assigned after construction, so T's constructor
                                // runs with no DataContext from this call.
                                window.DataContext = dataContext;
                                window.Show();
                             }));
        }

        /// <summary>
        /// 以模态方式打开窗口
        /// </summary>
        /// <typeparam name="T">源窗口</typeparam>
        public void ShowDialogModel<T, TData>(BaseContext<TData> dataContext) where T : WindowBase
        {
            Application.Current.Dispatcher.BeginInvoke(
                        new Action(
                             () =>
                             {
                                T window = (T)Activator.CreateInstance(typeof(T));
                                window.ShowInTaskbar = false;
                                window.Owner = ControlHelper.GetTopWindow();
                                window.DataContext = dataContext;
                                // Also modal, but the context is set as DataContext instead of
                                // being passed to the constructor.
                                window.ShowDialog();
                             }));
        }
    }

    #endregion
}
