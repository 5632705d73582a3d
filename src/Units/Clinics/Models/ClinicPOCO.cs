/*
 * Bindable clinic item for the UI, built from a ClinicView and kept current in place. Each setter
 * goes through SetProperty, which raises PropertyChanged for bindings when the value changes.
 * Equals matches items by Id, NeedUpdate reports whether displayed fields differ, and
 * UpdateCurrentClinic copies them over, so a list can refresh existing items instead of replacing
 * them.
 */
using welbeTra.Core.Units.Clinics.DbView;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.Units.Clinics.Models
{
    public class ClinicPOCO : MvxNotifyPropertyChanged
    {
        #region Properties

        private string _id;
        private string _name;
        private string _region;
        private string _city;
        private string _phone;
       


        public ClinicPOCO(ClinicView clinic)
        {
            UpdateCurrentClinic(clinic);
        }

        public void UpdateCurrentClinic(ClinicView clinic)
        {
            // Copies only these five fields; the view's CityId, RegionId and IsActive are not
            // kept.
            Id = clinic.Id;
            Name = clinic.Name;
            Region = clinic.Region;
            City = clinic.City;
            Phone = clinic.Phone;
        }
       
        /// <summary>
        /// This overload takes a ClinicView and does not override object.Equals; identity is the Id
        /// only, so a renamed clinic still matches.
        /// </summary>
        public bool Equals(ClinicView clinic)
        {
            return Id == clinic.Id;
        }

        /// <summary>
        /// True when name, region, city or phone differ, e.g. the same name, region and city with a
        /// new phone returns true.
        /// </summary>
        public bool NeedUpdate(ClinicView clinic)
        {
            return !(Name == clinic.Name && Region == clinic.Region &&
                     City == clinic.City)
                   || Phone != clinic.Phone;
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

        public string Region
        {
            get { return _region; }
            set
            {
                SetProperty(ref _region, value);
            }
        }

        public string City
        {
            get { return _city; }
            set
            {
                SetProperty(ref _city, value);
            }
        }

        public string Phone
        {
            get { return _phone; }
            set
            {
                SetProperty(ref _phone, value);
            }    
        }

        #endregion
    }
}
