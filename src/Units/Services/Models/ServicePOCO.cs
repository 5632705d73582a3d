/*
 * Bindable copy of a ServiceView's id, name, category, price and code, raising property-change
 * notifications via SetProperty. Equals matches an instance to a view by Id, NeedUpdate tells
 * whether the other fields differ, and UpdateCurrentService copies them over, the same method the
 * constructor uses. The remove command publishes a RemoveServiceMessage with the Id from a
 * background task.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Units.Services.DbViews;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Models
{
    public class ServicePOCO : MvxNotifyPropertyChanged
    {
        public ServicePOCO(ServiceView service)
        {
            UpdateCurrentService(service);
        }

        /// <summary>
        /// Each setter raises PropertyChanged only when its value differs, so refreshing with
        /// identical data notifies nothing.
        /// </summary>
        public void UpdateCurrentService(ServiceView service)
        {
            Id = service.Id;
            Name = service.Name;
            Category = service.Category;
            Price = service.Price;
            Code = service.Code;
        }

        /// <summary>
        /// Overload taking a ServiceView, not an override of object.Equals; it compares Id alone.
        /// </summary>
        public bool Equals(ServiceView service)
        {
            return Id == service.Id;
        }

        /// <summary>
        /// Id is not compared; Price uses exact double equality, so 10.0 against 10.000001 counts
        /// as a change.
        /// </summary>
        public bool NeedUpdate(ServiceView service)
        {
            return Name != service.Name ||
                   Category != service.Category ||
                   Code != service.Code ||
                   Price != service.Price;
        }

        private string _id;
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        private string _code;
        public string Code
        {
            get { return _code; }
            set { SetProperty(ref _code, value); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private string _category;
        public string Category
        {
            get { return _category; }
            set { SetProperty(ref _category, value); }
        }

        private double _price;
        public double Price
        {
            get { return _price; }
            set { SetProperty(ref _price, value); }
        }

        MvxAsyncCommand _removeServiceCommand;
        public IMvxAsyncCommand RemoveServiceCommand =>
            _removeServiceCommand ?? (_removeServiceCommand = new MvxAsyncCommand(
                () =>
                {
                    // The publish runs on a thread-pool task that is not awaited, so the command
                    // completes as soon as that task is queued.
                    Task.Run(() =>
                    {
                        Mvx.Resolve<IMvxMessenger>().Publish<RemoveServiceMessage>(new RemoveServiceMessage(this, Id));
                    }).ConfigureAwait(false);

                    return Task.FromResult(0);
                }));
    }
}
