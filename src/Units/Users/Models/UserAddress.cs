/*
 * Defines the JSON address model and a bindable counterpart for the UI. UserAddressPOCO is built
 * either from a stored entity or from a picked location. It converts back to the JSON model with
 * ToUserAddress, and it requests its own removal by publishing a messenger message instead of
 * changing any list itself.
 */
using System;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Units.Users.Entities;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using welbeTra.Core.Common.Models.ViewModelParameters;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Units.Users.Models
{
	public class UserAddress
	{
		[JsonProperty(PropertyName = "id")]
		public string Id;

		[JsonProperty(PropertyName = "latitude")]
		public double Lat;

		[JsonProperty(PropertyName = "longitude")]
		public double Lon;

		[JsonProperty(PropertyName = "description")]
		public string Description;
	}

	public class UserAddressPOCO: MvxNotifyPropertyChanged
	{
		/// <summary>
		/// Keeps the entity's Id, so converting back and mapping again points at the same stored
		/// address.
		/// </summary>
		public UserAddressPOCO(UserAddressEntity address)
		{
			this.Id = address.Id;
			this.Lat = address.Lat;
			this.Lon = address.Lon;
			this.Description = address.Description;
		}

		public UserAddressPOCO(LocationParameter address)
		{
			// A picked location has no id yet, so it gets a fresh GUID. Its Address text becomes
			// the Description.
			this.Id = Guid.NewGuid().ToString();
			this.Lat = address.Lat;
			this.Lon = address.Lon;
			this.Description = address.Address;
		}

		public string Id { get; set; }
		public double Lat { get; set; }
		public double Lon { get; set; }
		public string Description { get; set; }

		public UserAddress ToUserAddress()
		{
			return new UserAddress()
			{
				Id = this.Id,
				Lon = this.Lon,
				Lat = this.Lat,
				Description = this.Description
			};
		}

		private MvxAsyncCommand _removeDepartmentServiceCommand;
		/// <summary>
		/// The command is created on first access and cached in the field. It publishes
		/// RemoveUserAddressMessage with this item as both sender and payload, so removal happens
		/// in whichever subscriber handles that message.
		/// </summary>
		public IMvxAsyncCommand RemoveUserAddressCommand =>
		_removeDepartmentServiceCommand ?? (_removeDepartmentServiceCommand = new MvxAsyncCommand(async () =>
		{
			Mvx.Resolve<IMvxMessenger>()
				.Publish(new RemoveUserAddressMessage(this, this));
		}));
	}
}
