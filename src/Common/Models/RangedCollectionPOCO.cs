/*
 * Abstract base for bindable items, identified by Id, that can be filled from, compared with and
 * checked for updates against a source object of type T.
 */
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.Common.Models
{
    public abstract class RangedCollectionPOCO<T> : MvxNotifyPropertyChanged
    {
        public abstract string Id { get; set; }
        public abstract void Init(T t);
        public abstract bool NeedUpdate(T t);
        public abstract bool Equals(T t);
    }

}
