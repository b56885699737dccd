/*
 * Backs a dialog that asks for a backup password twice and reports the user's choice through the
 * ButtonClicked event as a MessageBoxResult. Activate raises OK only when the password is not
 * blank and both entries match, and Cancel raises Cancel. Each setter also signals
 * ShowWrongPasswordHint, so the mismatch hint updates as either entry changes.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbGui.Controls.Dialogs.AbMessageBox;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using AbMft.Dtos.Module;
using System;
using System.Windows;
using System.Windows.Input;
using WashAndGo.ViewModel.Dtos;

namespace WashAndGo.ViewModel.ViewModels
{
	public class EnterBackupPassordDialogViewModel : BaseViewModel, IAbMessageBoxResultCommand
    {
		#region members

		public event ButtonClicked ButtonClicked;

		private string _password;

		private string _passwordRepeated;

        #endregion

        #region Commands

        public ICommand CancelCommand { get;}

        public ICommand ActivateCommand { get; }

        #endregion

        #region Properties

        public string PasswordRepeated
		{
			get { return _passwordRepeated; }
			set { SetProperty(ref _passwordRepeated, value, () => PasswordRepeated);
				InvokePropertyChanged(nameof(ShowWrongPasswordHint));
			}
		}

		public string Password
		{
			get { return _password; }
			set { SetProperty(ref _password, value, () => Password);
				InvokePropertyChanged(nameof(ShowWrongPasswordHint));
			}
		}

		public bool ShowWrongPasswordHint
		{
			// Uses plain string equality, so two nulls count as matching and hide the hint.
			get { return _password != _passwordRepeated; }
		}

        #endregion

		#region Constructor

		public EnterBackupPassordDialogViewModel()
        {
			CancelCommand = new RelayCommand(o => { ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel)); });
			ActivateCommand = new RelayCommand(o => { ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK)); }, CanActivate);
		}

		#endregion

		private bool CanActivate(object obj)
		{
			// A password made only of whitespace keeps Activate disabled even when both entries
			// match.
			return !String.IsNullOrWhiteSpace(Password) && Password == PasswordRepeated;
		}
	}
}
