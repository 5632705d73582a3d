/*
 * Holds one address as a change-notifying item of a ranged collection built from AddressView rows.
 * A view fills the item through the constructor or Init. Equals matches items to views by Id, and
 * NeedUpdate reports whether any copied field differs, so a matched item can be refreshed. Every
 * property setter goes through the base class's SetProperty, so each assignment passes through one
 * place.
 */
using System;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Addresses.DbViews;

namespace welbeTra.Core.Units.Addresses.Models
{
    public class AddressPOCO : RangedCollectionPOCO<AddressView>
    {
        private string _id;
        private double _latitude;
        private double _longitude;
        private string _description;
        private string _buildingName;
        private string _buildingNumber;
        private string _comment;
        private string _patientId;
        private bool _isMain;

        public AddressPOCO() { }

        /// <summary>
        /// Copies the same fields as Init. IsMain is not read from the view, so it keeps its
        /// default of false here.
        /// </summary>
        public AddressPOCO(AddressView addressView)
        {
            Id = addressView.Id;
            Latitude = addressView.Latitude;
            Longitude = addressView.Longitude;
            Description = addressView.Description;
            BuildingNumber = addressView.BuildingNumber;
            BuildingName = addressView.BuildingName;
            Comment = addressView.Comment;
            PatientId = addressView.PatientId;
        }

        /// <summary>
        /// Identity is by Id alone, so a view with changed coordinates or text still matches this
        /// item, and NeedUpdate then decides whether its data must be copied again.
        /// </summary>
        public override bool Equals(AddressView address)
        {
            return Id == address.Id;
        }

        public override void Init(AddressView address)
        {
            Id = address.Id;
            Latitude = address.Latitude;
            Longitude = address.Longitude;
            Description = address.Description;
            BuildingNumber = address.BuildingNumber;
            BuildingName = address.BuildingName;
            Comment = address.Comment;
            PatientId = address.PatientId;
        }

        public override bool NeedUpdate(AddressView address)
        {
            // Coordinates are compared exactly, so any nonzero difference, such as 51.5 against
            // 51.5000001, counts as a change. IsMain is left out, matching Init, which never sets
            // it.
            return Math.Abs(Latitude - address.Latitude) > 0
                || Math.Abs(Longitude - address.Longitude) > 0
                || Description != address.Description
                || BuildingNumber != address.BuildingNumber
                || BuildingName != address.BuildingName
                || Comment != address.Comment
                || PatientId != address.PatientId;
        }

        /// <summary>
        /// Overrides the base Id; Equals matches views against this value.
        /// </summary>
        public override string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public double Latitude
        {
            get { return _latitude; }
            set { SetProperty(ref _latitude, value); }
        }

        public double Longitude
        {
            get { return _longitude; }
            set { SetProperty(ref _longitude, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        public string BuildingName
        {
            get { return _buildingName; }
            set { SetProperty(ref _buildingName, value); }
        }

        public string BuildingNumber
        {
            get { return _buildingNumber; }
            set { SetProperty(ref _buildingNumber, value); }
        }

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }

        public string PatientId
        {
            get { return _patientId; }
            set { SetProperty(ref _patientId, value); }
        }

        /// <summary>
        /// The only property that neither the constructor nor Init fills from AddressView, and
        /// NeedUpdate does not compare it.
        /// </summary>
        public bool IsMain
        {
            get { return _isMain; }
            set { SetProperty(ref _isMain, value); }
        }
    }
}
