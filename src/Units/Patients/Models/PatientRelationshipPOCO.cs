/*
 * Bindable row for one relationship read from a PatientView, showing the person's name and a
 * gender-aware label for the tie. ToRelationship turns the row back into a Relationship model.
 * RemovePatientCommand only publishes a DeleteRelationshipMessage on the MvvmCross messenger and
 * deletes nothing itself.
 */
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Units.Patients.DBViews;
using welbeTra.Core.Units.Patients.Enums;
using welbeTra.Core.Units.Patients.Extensions;
using welbeTra.Core.Units.Patients.Helpers;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;

namespace welbeTra.Core.Units.Patients.Models
{
    public class PatientRelationshipPOCO : MvxNotifyPropertyChanged
    {
        private string _id;
        private string _relatedPatientId;
        private string _mainPatientId;
        private string _fullName;
        private string _typeString;
        private PatientRelationshipsEnum _type;
        private MvxAsyncCommand _removePatientCommand;

        /// <summary>
        /// The three name parts are joined with spaces unconditionally, so an empty part leaves a
        /// doubled or edge space. The last label argument is true when the row's Id differs from
        /// RelatedPatientId.
        /// </summary>
        public PatientRelationshipPOCO(PatientView patient)
        {
            Id = patient.Id;
            FullName = $"{patient.LastName} {patient.Name} {patient.PaternalName}";
            Type = patient.Type;
            MainPatientId = patient.MainPatientId;
            RelatedPatientId = patient.RelatedPatientId;
            TypeString = patient.Gender.GetPatientRelationShipName(patient.Type, patient.Id != patient.RelatedPatientId);
        }

        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public string RelatedPatientId
        {
            get => _relatedPatientId;
            set => SetProperty(ref _relatedPatientId, value);
        }

        public string MainPatientId
        {
            get => _mainPatientId;
            set => SetProperty(ref _mainPatientId, value);
        }

        public string FullName
        {
            get => _fullName;
            set => SetProperty(ref _fullName, value);
        }

        public override string ToString()
        {
            return FullName;
        }

        public string TypeString
        {
            get => _typeString;
            set => SetProperty(ref _typeString, value);
        }

        public PatientRelationshipsEnum Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }
        
        /// <summary>
        /// When Id equals RelatedPatientId, Type and RelatedPatientId are kept; otherwise the type
        /// goes through ReverseType and MainPatientId is used. With MainPatientId "a" and
        /// RelatedPatientId "b", Id "b" gives (Type, "b") and Id "a" gives (reversed Type, "a").
        /// </summary>
        public Relationship ToRelationship()
        {
            return new Relationship()
            {
                Type = Id == RelatedPatientId ? Type : Type.ReverseType(),
                PatientId = Id == RelatedPatientId ? RelatedPatientId : MainPatientId
            };
        }
        
        /// <summary>
        /// Built on first read and reused after that; the async body awaits nothing, so it finishes
        /// synchronously as soon as Publish returns.
        /// </summary>
        public IMvxAsyncCommand RemovePatientCommand
        {
            get
            {
                return _removePatientCommand ??
                       (_removePatientCommand = new MvxAsyncCommand(async () =>
                       {
                           Mvx.Resolve<IMvxMessenger>().Publish(new DeleteRelationshipMessage(this, Id));
                       }));
            }
        }
    }
}
