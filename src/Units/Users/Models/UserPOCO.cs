/*
 * Bindable list row for a user, built from a UserView. NeedUpdate tells whether a refreshed view
 * differs in any shown field, so a caller can update the row in place after matching it by Id with
 * Equals.
 */
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.Enums;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.Units.Users.Models
{
	public class UserPOCO: MvxNotifyPropertyChanged
	{
		public UserPOCO(UserView user)
		{
			this.Id = user.Id;
			this.Login = user.Login;
			// Parts are joined with single spaces in the order last name, name, paternal name. A
			// null part becomes an empty string, so a missing paternal name leaves a trailing
			// space.
			this.Name = $"{user.LastName} {user.Name} {user.PaternalName}";
			this.Role = user.Role;
			this.Status = user.IsActive;
		}

		/// <summary>
		/// An overload, not an override of object.Equals. It matches on Id alone.
		/// </summary>
		public bool Equals(UserView user)
		{
			return user.Id == this.Id;
		}

		public bool NeedUpdate(UserView user)
		{
			// Builds Name the same way the constructor does, so an unchanged user compares equal
			// and no update is reported.
			return user.IsActive != this.Status ||
				   user.Login   != this.Login ||
				   user.Role    != this.Role ||
				   this.Name != $"{user.LastName} {user.Name} {user.PaternalName}";
		}

		private string _id;
		private string _login;
		private string _name;
		private RoleEnum _role;
		private bool _status;

		public string Id { get => _id; set => SetProperty(ref _id, value); }
		public string Login { get => _login; set => SetProperty(ref _login, value); }
		public string Name { get => _name; set => SetProperty(ref _name, value); }
		public RoleEnum Role { get => _role; set => SetProperty(ref _role, value); }
		public bool Status { get => _status; set => SetProperty(ref _status, value); }
	}
}
