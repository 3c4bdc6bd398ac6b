/*
 * Declares dialog-opening operations, each generic over a window type limited to WindowBase; four
 * of the five also take a BaseContext<TData> to pass data to the window.
 */
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Dialog
{
    public interface IDialogService
    {
        void ShowDialog<T>() where T : WindowBase;
        void ShowDialogWithParam<T, TData>(BaseContext<TData> dataContext) where T : WindowBase;
        void ShowDialogModelWithParam<T, TData>(BaseContext<TData> dataContext) where T : WindowBase;
        void ShowDialog<T, TData>(BaseContext<TData> dataContext) where T : WindowBase;
        void ShowDialogModel<T, TData>(BaseContext<TData> dataContext) where T : WindowBase;

    }
}
