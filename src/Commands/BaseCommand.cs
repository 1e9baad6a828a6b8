/*
 * Provides a WPF ICommand base that reports every command as executable and whose hooks all do
 * nothing until a subclass overrides them.
 */
using DD.ViewModels;
using System;
using System.Windows.Input;

namespace DD.Commands
{
    /// <summary>
    /// BaseCommand as ICommand, used for Command-Binding
    /// </summary>
    public class BaseCommand : System.Windows.Input.ICommand
    {
        public bool CanExecute(object parameter)
        {
            // Returning true unconditionally keeps bound controls enabled whatever parameter they
            // pass.
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public virtual void CompleteProcessWithView(BaseViewModel vm) { }
        public virtual void StartProcessWithView(BaseViewModel vm) { }
        public virtual void ShowResultsWithView(BaseViewModel vm) { }
        public virtual void Execute(object parameter) { }
        public virtual void Execute(object parameter, object a) { }
    }
}
