/*
 * Dialog contract for confirmations, alerts, text input and a three-choice prompt. Most dialogs
 * come in both a callback form and an awaitable form: Confirm and ConfirmAsync, Alert and
 * AlertAsync, Input and InputAsync. Button captions default to OK and Cancel in the callback forms
 * and InputAsync, while ConfirmAsync leaves them null.
 */
namespace welbeTra.Core.PlatformAbstractions
{
	using System;
	using System.Threading.Tasks;
	using Common.Enums;

	public interface IUserInteractionService
	{
		void Confirm(string message, 
			Action okAction, 
			string title = null, 
			string okButtonText = "OK",
			string cancelButtonText = "Cancel",
			bool cancellable = true);
		/// <summary>
		/// This overload hands a bool to its callback, unlike the one above, whose Action takes no
		/// argument.
		/// </summary>
		void Confirm(string message,
			Action<bool> okAction,
			string title = null,
			string okButtonText = "OK",
			string cancelButtonText = "Cancel",
			bool cancellable = true);
		Task<bool> ConfirmAsync(string message,
			string title = null,
			string okText = null,
			string cancelText = null,
			bool cancellable = true);
		void Alert(string message,
			Action<bool> okAction = null,
			string title = null,
			string okButtonText = "OK");
		Task<bool> AlertAsync(string message,
			string title = null,
			string okText = "OK");
		void Input(string message,
			Action<string> okAction,
			string placeholder = null,
			string title = null,
			string okButtonText = "OK",
			string cancelButtonText = "Cancel",
			string initialText = null);
		Task<string> InputAsync(string message,
			string placeholder = null,
			string title = null,
			string okButtonText = "OK",
			string cancelButtonText = "Cancel",
			string initialText = null);
		/// <summary>
		/// Returns a ThreeButtonResult; its title defaults to an empty string rather than null,
		/// unlike the other dialogs.
		/// </summary>
		Task<ThreeButtonResult> ThreeButtonConfirm(string message,
			string title = "",
			string okButtonText = null,
			string cancellButtontext = null,
			bool cancellable = true);
	}
}
