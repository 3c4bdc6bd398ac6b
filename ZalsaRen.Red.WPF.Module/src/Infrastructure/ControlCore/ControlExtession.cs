/*
 * Extension methods that attach a CommandBinding for a given command to a UIElement, optionally
 * wiring a callback to its Executed event.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.ControlCore
{
    /// <summary>
    /// ControlExtension For WPF
    /// </summary>
    public static class ControlExtession
    {
        public static void BindCommand(this UIElement ui, ICommand com, Action<object, ExecutedRoutedEventArgs> call)
        {
            var cb = new CommandBinding(com);
            cb.Executed += call.Invoke;
            // Each call adds a new binding, so binding the same command twice adds two.
            ui.CommandBindings.Add(cb);
        }

        public static void BindCommand(this UIElement ui, ICommand com)
        {
            var cb = new CommandBinding(com);
            ui.CommandBindings.Add(cb);
        }
    }
}
