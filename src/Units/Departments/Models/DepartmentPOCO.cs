/*
 * Bindable view of one DepartmentView row that keeps its Id, Name and Type up to date and carries
 * region name and map position. A caller matches rows with Equals and then checks NeedUpdate
 * before calling UpdateCurrentDepartment.
 */
using System;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Enums;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.Units.Departments.Models
{
    public class DepartmentPOCO: MvxNotifyPropertyChanged
    {
        private string _id;
        private string _name;
        private DepartmentTypeEnum _type;

        public DepartmentPOCO(DepartmentView department)
        {
            UpdateCurrentDepartment(department);
        }
        
        /// <summary>
        /// Id, Name and Type raise change notifications through SetProperty, while the region
        /// values are plain assignments that raise none.
        /// </summary>
        public void UpdateCurrentDepartment(DepartmentView department)
        {
            Id = department.Id;
            Name = department.Name;
            Type = department.Type;
            RegionName = department.RegionName;
            RegionLat = department.RegionLat;
            RegionLon = department.RegionLon;
            RegionZoom = department.RegionZoom;
        }

        /// <summary>
        /// An overload taking DepartmentView, not an override of object.Equals; it compares only
        /// Id.
        /// </summary>
        public bool Equals(DepartmentView department)
        {
            return Id == department.Id;
        }
        
        /// <summary>
        /// True only when Name or Type differs, so a change limited to the region fields does not
        /// count as needing an update.
        /// </summary>
        public bool NeedUpdate(DepartmentView department)
        {
            return Name != department.Name ||
                   Type != department.Type;
        }
        
        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public DepartmentTypeEnum Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }
        
        /// <summary>
        /// Auto-properties with no change notification, so bindings do not see later updates made
        /// here.
        /// </summary>
        public string RegionName { get; set; }
        public double? RegionLat { get; set; }
        public double? RegionLon { get; set; }
        public int? RegionZoom { get; set; }
    }
}
