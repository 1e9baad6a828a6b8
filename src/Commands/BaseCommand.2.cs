/*
 * Base for ICommand implementations that are always enabled and do nothing unless a subclass
 * overrides the empty virtual hooks.
 */
using DD.ViewModels;
using System;
using System.Windows.Input;

namespace DD.Commands
{
    public class BaseCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Returns true for any parameter, so a bound control stays enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public virtual void CompleteProcessWithView(BaseViewModel vm)
        {
        }
        public virtual void StartProcessWithView(BaseViewModel vm)
        {
        }

        public virtual void ShowResultsWithView(BaseViewModel vm)
        {
        }
        public virtual void Execute(object parameter)
        {
        }
        /// <summary>
        /// This overload is not part of ICommand, so only direct callers reach it.
        /// </summary>
        public virtual void Execute(object parameter, object a)
        {
        }
    }
}
