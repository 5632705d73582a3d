/*
 * Bindable copy of a PatientEntity in which every field setter goes through SetProperty, so
 * MvvmCross raises a change notification when a value changes. The constructor fills it through
 * UpdateCurrentPatient. NeedUpdate compares it field by field with a newer entity, and
 * UpdateCurrentPatient copies that entity in, while Equals matches on Id alone. FullName and
 * FullNameBirthday are computed on each read and raise no notification of their own when a name
 * part changes.
 */
using MvvmCross.Core.ViewModels;
using System;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Units.Patients.Entities;

namespace welbeTra.Core.Units.Patients.Models
{
    public class PatientPOCO : MvxNotifyPropertyChanged
    {
        private string _id;
        private string _name;
        private string _lastName;
        private string _paternalName;
        private string _phone;
        private string _email;
        private Gender _gender;
        private DateTime? _birthday;
        private string _comment;
        private long _updated;

        public PatientPOCO(PatientEntity patient)
        {
            UpdateCurrentPatient(patient);
        }

        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        /// <summary>
        /// Joins last name, name and paternal name, putting a space before the later parts and
        /// skipping empty ones: LastName "Lopez", an empty Name and PaternalName "Ruiz" give "Lopez
        /// Ruiz". An empty LastName leaves a leading space.
        /// </summary>
        public string FullName
        {
            get
            {
                var lastname = string.IsNullOrEmpty(LastName) ? string.Empty : $"{LastName}";
                var name = string.IsNullOrEmpty(Name) ? string.Empty : $" {Name}";
                var paternalname = string.IsNullOrEmpty(PaternalName) ? string.Empty : $" {PaternalName}";
                return $"{lastname}{name}{paternalname}";
            }
        }

        /// <summary>
        /// Same join followed by " - " and the birthday as dd.MM.yyyy; a null Birthday formats as
        /// empty, leaving a trailing " - ".
        /// </summary>
        public string FullNameBirthday
        {
            get
            {
                var lastname = string.IsNullOrEmpty(LastName) ? string.Empty : $"{LastName}";
                var name = string.IsNullOrEmpty(Name) ? string.Empty : $" {Name}";
                var paternalname = string.IsNullOrEmpty(PaternalName) ? string.Empty : $" {PaternalName}";
                return $"{lastname}{name}{paternalname} - {Birthday:dd.MM.yyyy}";
            }
        }

        /// <summary>
        /// Any place that renders the object as text shows the name-with-birthday form.
        /// </summary>
        public override string ToString()
        {
            return FullNameBirthday;
        }
       
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        
        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        public string PaternalName
        {
            get => _paternalName;
            set => SetProperty(ref _paternalName, value);
        }

        public string Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public Gender Gender
        {
            get => _gender;
            set => SetProperty(ref _gender, value);
        }

        public DateTime? Birthday
        {
            get => _birthday;
            set => SetProperty(ref _birthday, value);
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }
        public long Updated
        {
            get => _updated;
            set => SetProperty(ref _updated, value);
        }

        /// <summary>
        /// An overload, not an override of object.Equals. It compares Id strings only, so entities
        /// that differ in every other field still count as equal, and a null argument throws.
        /// </summary>
        public bool Equals(PatientEntity patient)
        {
            return Id == patient.Id;
        }

        /// <summary>
        /// True when any field except Id differs. DateTime equality compares ticks and ignores
        /// Kind, so the same clock time in Utc and in Local reads as unchanged.
        /// </summary>
        public bool NeedUpdate(PatientEntity patient)
        {
            return     Name != patient.Name
                    || LastName != patient.LastName
                    || PaternalName != patient.PaternalName
                    || Phone != patient.Phone
                    || Email != patient.Email
                    || Gender != patient.Gender
                    || Birthday != patient.Birthday
                    || Comment != patient.Comment
                    || Updated != patient.LastUpdated
            ;
        }

        /// <summary>
        /// Each assignment raises a notification only when the value really changes; a null entity
        /// throws at the first line.
        /// </summary>
        public void UpdateCurrentPatient(PatientEntity patient)
        {
            Id = patient.Id;
            Name = patient.Name;
            LastName = patient.LastName;
            Birthday = patient.Birthday;
            Comment = patient.Comment;
            Email = patient.Email;
            Gender = patient.Gender;
            Phone = patient.Phone;
            Updated = patient.LastUpdated;
            PaternalName = patient.PaternalName;
        }
    }
}
