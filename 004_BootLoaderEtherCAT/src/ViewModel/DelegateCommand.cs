/*
 * Command of the wizard's view models: Execute runs the given action, CanExecute asks the given
 * check (always true without one), and CanExecuteChanged follows WPF's CommandManager, which the
 * view models ask to requery after a change made outside user input.
 */
using System;
using System.Windows.Input;

namespace BootLoaderEtherCAT.ViewModel
{
    public class DelegateCommand : ICommand
    {
        private readonly Action executeMethod;
        private readonly Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, null)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecuteMethod == null || canExecuteMethod();
        }

        public void Execute(object parameter)
        {
            executeMethod();
        }
    }
}
