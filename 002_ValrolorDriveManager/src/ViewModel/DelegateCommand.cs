/*
 * Adapts delegates to WPF's ICommand for the view models. DelegateCommand and DelegateCommand<T>
 * hook CanExecuteChanged to CommandManager.RequerySuggested, so bound controls ask CanExecute
 * again whenever WPF re-queries commands, and Execute runs the action only while CanExecute is
 * true. ActionCommand takes no predicate and ignores its parameter.
 */
using System;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>A command that runs the given method; CanExecute asks the given predicate, if any.</summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateCommand(Action execute) : this(execute, null) { }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute()
        {
            return canExecute == null || canExecute();
        }

        public void Execute()
        {
            // A direct call from code, not only a bound button, is skipped while the predicate is
            // false.
            if (CanExecute())
                execute();
        }

        bool ICommand.CanExecute(object parameter) { return CanExecute(); }

        void ICommand.Execute(object parameter) { Execute(); }

        public void RaiseCanExecuteChanged()
        {
            // Makes CommandManager raise RequerySuggested, which re-queries every command hooked
            // to it, not only this one.
            CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>A command that runs the given method with the command parameter.</summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute) : this(execute, null) { }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(T parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                execute(parameter);
        }

        /// <summary>
        /// A null parameter becomes default(T), such as 0 for int, so a value-type T doesn't fail
        /// on the unboxing cast. Any other parameter must be a T, or the cast throws
        /// InvalidCastException.
        /// </summary>
        bool ICommand.CanExecute(object parameter) { return CanExecute(parameter == null ? default(T) : (T)parameter); }

        void ICommand.Execute(object parameter) { Execute(parameter == null ? default(T) : (T)parameter); }

        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>A command that always runs its action.</summary>
    public class ActionCommand : ICommand
    {
        private readonly Action action;

        public ActionCommand(Action action)
        {
            this.action = action;
        }

        /// <summary>
        /// The event never fires, so a bound control stays enabled.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) { return true; }

        public void Execute(object parameter) { action(); }
    }
}
