/*
 * Holds an active flag that is bound to a yes/no choice list, and asks the user to confirm each
 * change of it through IUserInteractionService. If the user declines, the flag goes back to its
 * old value. The setter records the old value, stores the new one, then starts an asynchronous
 * check that runs after the setter has returned. SetIsActive sets the flag without any prompt.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Resources;
using System;
using System.Linq;

namespace welbeTra.Core.Common.Models
{
    public class IsActiveData : MvxNotifyPropertyChanged
    {
        private readonly IUserInteractionService _userInteraction = Mvx.Resolve<IUserInteractionService>();

        private bool _isActive = true;
        public bool IsActive
        {
            get => _isActive;
            set
            {
                // The lookup runs before SetProperty, so it finds the entry for the value being
                // replaced. A null Value on that entry falls back to true.
                var prevValue = IsActiveStates.FirstOrDefault(x => x.Value == IsActive);

                SetProperty(ref _isActive, value);

                CheckChangeUserRole(value, prevValue.Value ?? true);
            }
        }

        private YesNoCollection _isActiveStates = new YesNoCollection();
        public YesNoCollection IsActiveStates
        {
            get => _isActiveStates;
            set => SetProperty(ref _isActiveStates, value);
        }

        /// <summary>
        /// Writes the field directly and only raises the notification, so loading a stored value
        /// never triggers the confirmation dialog.
        /// </summary>
        public void SetIsActive(bool isActive)
        {
            _isActive = isActive;
            RaisePropertyChanged(() => IsActive);
        }

        /// <summary>
        /// Async void, so the setter returns before the user answers and the new value is already
        /// visible while the dialog is open. Equal values only re-raise the notification, which
        /// refreshes the bound views.
        /// </summary>
        private async void CheckChangeUserRole(bool isActive, bool prevIsActive)
        {
            if (isActive == prevIsActive)
            {
                RaisePropertyChanged(() => IsActive);
                return;
            }

            var confirm = await _userInteraction.ConfirmAsync(Translator.GetText("ChangeActiveAlert"));
            if (!confirm)
            {
                // Setting the field first makes the setter's lookup find prevIsActive as the old
                // value when the collection holds it. The nested CheckChangeUserRole then sees
                // equal values and only raises PropertyChanged instead of asking again.
                _isActive = prevIsActive;
                IsActive = prevIsActive;
            }
        }
    }
}
