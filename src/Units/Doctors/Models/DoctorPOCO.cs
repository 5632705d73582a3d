/*
 * Bindable doctor item built from a DoctorView row. Each setter raises property-change
 * notifications through MvvmCross SetProperty. Equals matches rows by Id, NeedUpdate tells whether
 * a matching row differs in displayed fields, and UpdateCurrentDoctor copies a row in, so an
 * existing item can take a newer row's values. DoctorComparer sorts these items by FullName.
 */
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Units.Doctors.DbViews;

namespace welbeTra.Core.Units.Doctors.Models
{
	public class DoctorPOCO : MvxNotifyPropertyChanged
    {
        #region Fields
		private string _id;
		private string _name;
		private string _lastName;
        private string _paternalName;
		private string _region;
		private string _city;
		private string _phone;
		private bool   _isActive;
        #endregion

        public DoctorPOCO(DoctorView doctor)
        {
            // Reuses UpdateCurrentDoctor, so a null doctor throws NullReferenceException.
            UpdateCurrentDoctor(doctor);
        }

        /// <summary>
        /// CityId is not copied here.
        /// </summary>
        public void UpdateCurrentDoctor(DoctorView doctor)
        {
            Id = doctor.Id;
            Name = doctor.Name;
            Region = doctor.Region;
            City = doctor.City;
            Phone = doctor.Phone;
            LastName = doctor.LastName;
            PaternalName = doctor.PaternalName;
            IsActive = doctor.IsActive;
        }

		/// <summary>
		/// This is an overload taking a DoctorView, not an override of object.Equals. It compares
		/// only Id, so rows with different names still match.
		/// </summary>
		public bool Equals(DoctorView doctor)
		{
			return Id == doctor.Id;
		}

		/// <summary>
		/// True when any shown field changed: name parts, region, city, phone or active status.
		/// </summary>
		public bool NeedUpdate(DoctorView doctor)
		{
			// A negated AND over the name parts, region and city is ORed with Phone and IsActive
			// changes. For example, equal names with a changed Phone give true, and all fields
			// equal give false. The string comparisons are ordinal, so case changes count.
			return !(Name == doctor.Name 
				&& LastName == doctor.LastName
					   && PaternalName == doctor.PaternalName
				&& Region == doctor.Region
				&& City == doctor.City)  
				|| Phone != doctor.Phone
				|| IsActive != doctor.IsActive;
		}

		public string Id
		{
			get => _id;
			// SetProperty stores the value and raises PropertyChanged only when it differs from
			// the current one.
			set => SetProperty(ref _id, value);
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
        /// <summary>
        /// Null parts format as empty, so a missing PaternalName leaves a trailing space.
        /// </summary>
        public string FullName => string.Format("{0} {1} {2}", LastName, Name, PaternalName);
		public string Region
        {
			get => _region;
			set => SetProperty(ref _region, value);
        }
		public string City 
        {
			get => _city;
			set => SetProperty(ref _city, value);
        }
		public string Phone 
        {
			get => _phone;
			set => SetProperty(ref _phone, value);
        }
		public bool IsActive
		{
			get => _isActive;
			set => SetProperty(ref _isActive, value);
		}
    }
}
