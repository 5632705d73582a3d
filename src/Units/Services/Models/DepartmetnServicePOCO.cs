/*
 * Bindable model of one department's price and materials for a service, built from a
 * DepartmentService and raising change notifications through MvvmCross SetProperty. It can be
 * turned back into a DepartmentServiceInfo, and its remove command publishes a
 * RemoveDepartmentServiceMessage carrying this instance, leaving the removal itself to subscribers
 * of the messenger.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Models.Messages;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Services.Models
{
    public class DepartmetnServicePOCO : MvxNotifyPropertyChanged
    {
        public DepartmetnServicePOCO() { }

        /// <summary>
        /// Reads every field except MaterialIds from the nested DepartmentServiceView, so both the
        /// argument and its view must be non-null; MaterialIds comes from the outer object.
        /// </summary>
        public DepartmetnServicePOCO(DepartmentService departmentServiceView)
        {
            Id = departmentServiceView.DepartmentServiceView.Id;
            Department = departmentServiceView.DepartmentServiceView.Department;
            DepartmentId = departmentServiceView.DepartmentServiceView.DepartmentId;
            Price = departmentServiceView.DepartmentServiceView.Price;
            Materials = departmentServiceView.DepartmentServiceView.Materials;
            MaterialIds = departmentServiceView.MaterialIds;
        }

        private string _id;
        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }
        private string _department;
        public string Department
        {
            get => _department;
            set => SetProperty(ref _department, value);
        }
        private string _departmentId;
        public string DepartmentId
        {
            get => _departmentId;
            set => SetProperty(ref _departmentId, value);
        }
        private double _price;
        public double Price
        {
            get => _price;
            set => SetProperty(ref _price, value);
        }
        private string _materials;
        public string Materials
        {
            get => _materials;
            set => SetProperty(ref _materials, value);
        }
        /// <summary>
        /// Plain auto-property without SetProperty, so replacing the list raises no change
        /// notification.
        /// </summary>
        public List<string> MaterialIds { get; set; }

        /// <summary>
        /// Carries only DepartmentId, Price and MaterialIds; Id, ServiceId, WorkingDays and the
        /// remaining fields keep their default values.
        /// </summary>
        public DepartmentServiceInfo ToDepartmentServiceInfo() =>
            new DepartmentServiceInfo
            {
                DepartmentId = this.DepartmentId,
                Price = this.Price,
                MaterialIds = this.MaterialIds
            };

        MvxAsyncCommand _removeDepartmentServiceCommand;
        /// <summary>
        /// Created lazily on first access and reused afterwards; the message gets this instance as
        /// both sender and payload.
        /// </summary>
        public IMvxAsyncCommand RemoveDepartmentServiceCommand =>
           _removeDepartmentServiceCommand ?? (_removeDepartmentServiceCommand = new MvxAsyncCommand(
               async () =>
               {
                   Mvx.Resolve<IMvxMessenger>().Publish<RemoveDepartmentServiceMessage>(new RemoveDepartmentServiceMessage(this, this));
               }));
    }
}
