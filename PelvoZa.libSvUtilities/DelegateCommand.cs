using System;
using System.ComponentModel;
using System.Windows.Input;

namespace PelvoZa.libSvUtilities.Commands
{
    /// <summary>
    /// A command bound to its owner's methods; whenever the owner raises PropertyChanged, the
    /// command raises CanExecuteChanged so that bound controls ask CanExecute again.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public event EventHandler CanExecuteChanged;

        private DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public static DelegateCommand CreateCommand(INotifyPropertyChanged owner, Action<object> execute, Func<object, bool> canExecute)
        {
            DelegateCommand command = new DelegateCommand(execute, canExecute);
            owner.PropertyChanged += (sender, e) =>
            {
                if (null != command.CanExecuteChanged) { command.CanExecuteChanged(command, EventArgs.Empty); }
            };
            return command;
        }

        public bool CanExecute(object parameter) { return _canExecute(parameter); }

        public void Execute(object parameter) { _execute(parameter); }
    }
}
