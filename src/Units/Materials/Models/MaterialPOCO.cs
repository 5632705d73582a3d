/*
 * Bindable material item built from a MaterialView row. Every property setter goes through
 * MvvmCross SetProperty, so assignments raise property-change notifications. A caller can match a
 * fresh row by Id with Equals, test NeedUpdate against its displayed fields, and then refresh the
 * item in place with UpdateCurrentMaterial.
 */
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Units.Materials.DbViews;

namespace welbeTra.Core.Units.Materials.Models
{
	public class MaterialPOCO : MvxNotifyPropertyChanged
	{
		private string _id;
		private string _name;
		private string _category;
		private string _description;
		private string _color;
		private string _code;
		private bool _isActive;
		
		public MaterialPOCO(MaterialView material)
		{
			UpdateCurrentMaterial(material);
		}

		/// <summary>
		/// Copies every field except MaterialCategoryId. A null material throws. Assigning through
		/// the setters lets bound views refresh.
		/// </summary>
		public void UpdateCurrentMaterial(MaterialView material)
		{
			Id = material.Id;
			Name = material.Name;
			Color = material.Color;
			Category = material.Category;
			Description = material.Description;
			Code = material.Code;
			IsActive = material.IsActive;
		}

		/// <summary>
		/// Matches on Id only, so a row whose text has changed still counts as the same item; this
		/// overload does not override object.Equals.
		/// </summary>
		public bool Equals(MaterialView material)
			=> Id == material.Id;

		/// <summary>
		/// True when any displayed text or the active status differs.
		/// </summary>
		public bool NeedUpdate(MaterialView material)
		{
			if (Name == material.Name
			    && Category == material.Category
			    && Description == material.Description
			    && Code == material.Code
			    && Color == material.Color
			    && IsActive == material.IsActive)
				return false;
			return true;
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
		public string Category
		{
			get => _category;
			set => SetProperty(ref _category, value);
		}
		public string Description
		{
			get => _description;
			set => SetProperty(ref _description, value);
		}
		public string Color
		{
			get => _color;
			set => SetProperty(ref _color, value);
		}
		public string Code
		{
			get => _code;
			set => SetProperty(ref _code, value);
		}	
		public bool IsActive
		{
			get => _isActive;
			set => SetProperty(ref _isActive, value);
		}
	}
}
