/*
 * Turns two optional delegates into a WPF command: Execute calls ExecuteCallback when it is set,
 * and CanExecute asks CanExecuteCallback.
 */
using System;
using System.Windows.Input;

namespace DaldaNex
{
    /// <summary>
    /// 由回调构成的命令；没有 CanExecuteCallback 时总可执行
    /// </summary>
    public class GenericCommand : ICommand
    {
        public Action<object> ExecuteCallback { get; set; }

        public Func<object, bool> CanExecuteCallback { get; set; }

        public event EventHandler CanExecuteChanged
        {
            // Subscriptions go to CommandManager.RequerySuggested, so WPF re-asks CanExecute after
            // input and focus changes; the command never raises the event itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return CanExecuteCallback == null || CanExecuteCallback(parameter);
        }

        public void Execute(object parameter)
        {
            // With no callback, Execute does nothing, and it does not check CanExecute before
            // running.
            if (ExecuteCallback != null)
            {
                ExecuteCallback(parameter);
            }
        }
    }
}
