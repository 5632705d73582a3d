/*
 * Bindable list item holding a clinic's Id and Name from a ClinicNameView, refreshed in place
 * through Equals (by Id), NeedUpdate (name changed) and UpdateCurrentClinic. Its two commands do
 * no work of their own. They publish edit or remove messages carrying this item and its Id through
 * the IMvxMessenger resolved from the container, and subscribers do the handling.
 */
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Units.Clinics.DbView;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;

namespace welbeTra.Core.Units.Clinics.Models
{
   public class ClinicViewPOCO : MvxNotifyPropertyChanged
    {
        #region Properties

        private string _id;
        private string _name;
        private MvxAsyncCommand _editClinicCommand;
        private MvxAsyncCommand _removeClinicCommand;

        public ClinicViewPOCO(ClinicNameView clinic)
        {
            UpdateCurrentClinic(clinic);
        }

        public void UpdateCurrentClinic(ClinicNameView clinic)
        {
            Id = clinic.Id;
            Name = clinic.Name;
        }

        public string Id
        {
            get { return _id; }
            set
            {
                SetProperty(ref _id, value);
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value);
            }
        }

        public bool Equals(ClinicNameView clinic)
        {
            return Id == clinic.Id;
        }

        /// <summary>
        /// Only Name is compared, because Id is the other kept field and Equals already matches on
        /// it.
        /// </summary>
        public bool NeedUpdate(ClinicNameView clinic)
        {
            return clinic.Name != Name;
        }

        public IMvxAsyncCommand EditClinicCommand
        {
            get
            {
                // Created on first access and cached, so repeated reads by bindings get the same
                // command instance.
                return _editClinicCommand ?? (_editClinicCommand =
                           new MvxAsyncCommand(async () =>
                           {
                               // The messenger is resolved each time the command runs, not when
                               // the item is built.
                               Mvx.Resolve<IMvxMessenger>().Publish(new EditClinicMessage(this, Id));
                           }));
            }
        }
        public IMvxAsyncCommand RemoveClinicCommand
        {
            get
            {
                return _removeClinicCommand ?? (_removeClinicCommand =
                           new MvxAsyncCommand(async () =>
                           {
                               // The message carries this item and its Id; the removal itself is
                               // up to subscribers of RemoveClinicMessage.
                               Mvx.Resolve<IMvxMessenger>().Publish(new RemoveClinicMessage(this, Id));
                           }));
            }
        }

        #endregion
    }
}
