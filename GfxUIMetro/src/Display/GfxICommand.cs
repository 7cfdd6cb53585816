/*
 * Wraps delegates as a WPF ICommand. Execute calls the stored action, and CanExecute asks the
 * optional predicate, answering true when there is none. Change notification is forwarded to
 * CommandManager.RequerySuggested, so WPF re-queries the command on its own schedule.
 */
using System;
using System.Windows.Input;

namespace GfxUIMetro.Display
{
    public class GfxICommand : ICommand
    {
        public readonly Action<Object> ExecuteAction;
        public readonly Predicate<Object> CanExecutePredicate;

        /// <summary>
        /// Leaves ExecuteAction null, so Execute then does nothing and CanExecute returns true.
        /// </summary>
        public GfxICommand()
        {
        }
        public GfxICommand(Action<Object> executeAction)
            : this(executeAction, null)
        {
        }

        public GfxICommand(Action<Object> executeAction, Predicate<Object> canExecutePredicate)
        {
            if (null == executeAction)
                throw new ArgumentNullException("executeAction");

            ExecuteAction = executeAction;
            CanExecutePredicate = canExecutePredicate;
        }

        public bool CanExecute(object parameter)
        {
            return ((null == CanExecutePredicate) ? true : CanExecutePredicate(parameter));
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            ExecuteAction?.Invoke(parameter);
        }

    }
}
