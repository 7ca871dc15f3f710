/*
 * Wraps delegates as an ICommand so a bound control can run an action and ask whether it is
 * enabled. Each constructor fills either the parameterless fields or the object-taking ones, and
 * both interface methods check the object-taking delegates first.
 */
using System;
using System.Windows.Input;

namespace SelvaVio
{
	public class RelayCommand : ICommand
	{
		private Action _TargetExecuteMethod;

		private Func<bool> _TargetCanExecuteMethod;

		private Action<object> _TargetMethodWithParams;

		private Func<object, bool> _TargetBoolWithParams;

		public event EventHandler CanExecuteChanged;

		public RelayCommand(Action executeMethod)
		{
			_TargetExecuteMethod = executeMethod;
		}

		public RelayCommand(Action<object> executeMethod)
		{
			_TargetMethodWithParams = executeMethod;
		}

		public RelayCommand(Action executeMethod, Func<bool> canExecuteMethod)
		{
			_TargetExecuteMethod = executeMethod;
			_TargetCanExecuteMethod = canExecuteMethod;
		}

		public RelayCommand(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
		{
			_TargetMethodWithParams = executeMethod;
			_TargetBoolWithParams = canExecuteMethod;
		}

		/// <summary>
		/// Bound controls re-query CanExecute only when this event fires, so call it after state
		/// read by the predicate changes.
		/// </summary>
		public void RaiseCanExecuteChanged()
		{
			if (this.CanExecuteChanged != null)
			{
				this.CanExecuteChanged(this, EventArgs.Empty);
			}
		}

		bool ICommand.CanExecute(object parameter)
		{
			if (_TargetBoolWithParams != null)
			{
				return _TargetBoolWithParams(parameter);
			}
			if (_TargetCanExecuteMethod != null)
			{
				return _TargetCanExecuteMethod();
			}
			// With no predicate supplied, the command counts as enabled.
			return true;
		}

		void ICommand.Execute(object parameter)
		{
			if (_TargetMethodWithParams != null)
			{
				_TargetMethodWithParams(parameter);
			}
			else if (_TargetExecuteMethod != null)
			{
				_TargetExecuteMethod();
			}
		}
	}
}
