// A stand-in for Prism 5 (Microsoft.Practices.Prism.Commands), written for this project.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// A command without a parameter that runs a delegate; it can always execute.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Func<Task> executeMethod;

        /// <summary>
        /// Creates a command that runs <paramref name="executeMethod"/>.
        /// </summary>
        /// <param name="executeMethod">The work to run.</param>
        public DelegateCommand(Action executeMethod)
            : this(() =>
            {
                executeMethod();
                return Task.FromResult(0);
            })
        {
        }

        private DelegateCommand(Func<Task> executeMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        /// <summary>
        /// Not raised: the command can always execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Creates a command that runs and awaits an asynchronous handler.
        /// </summary>
        /// <param name="executeMethod">The asynchronous work to run.</param>
        /// <returns>The command.</returns>
        public static DelegateCommand FromAsyncHandler(Func<Task> executeMethod)
        {
            return new DelegateCommand(executeMethod);
        }

        /// <summary>
        /// Always true.
        /// </summary>
        /// <param name="parameter">Not used.</param>
        /// <returns>True.</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs the command's work; a fault surfaces on the caller's synchronization context.
        /// </summary>
        /// <param name="parameter">Not used.</param>
        public async void Execute(object parameter)
        {
            await executeMethod();
        }
    }

    /// <summary>
    /// A command that runs a delegate with the command parameter; it can always execute.
    /// </summary>
    /// <typeparam name="T">Type of the command parameter.</typeparam>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> executeMethod;

        /// <summary>
        /// Creates a command that runs <paramref name="executeMethod"/> with the parameter.
        /// </summary>
        /// <param name="executeMethod">The work to run.</param>
        public DelegateCommand(Action<T> executeMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        /// <summary>
        /// Not raised: the command can always execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Always true.
        /// </summary>
        /// <param name="parameter">Not used.</param>
        /// <returns>True.</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs the command's work with the parameter cast to <typeparamref name="T"/>.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public void Execute(object parameter)
        {
            executeMethod((T)parameter);
        }
    }
}
