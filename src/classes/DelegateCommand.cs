/*
 * Adapts two delegates to WPF's ICommand so a view model can supply the action and its enabled
 * test inline. WPF's CommandManager decides when bound controls ask CanExecute again.
 */
using DDCore;
using System;
using System.Windows.Input;
using System.Windows.Interop;

namespace DD.classes
{
    public class DelegateCommand : ICommand
    {
        public Action<object> CommandAction { get; set; }
        public Func<bool> CanExecuteFunc { get; set; }

        /// <summary>
        /// With no action assigned the command does nothing.
        /// </summary>
        public void Execute(object parameter)
        {
            CommandAction?.Invoke(parameter);
        }

        /// <summary>
        /// The parameter is ignored, and a command with no CanExecuteFunc is always enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return CanExecuteFunc == null ? true : CanExecuteFunc();
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
