/*
 * Bindable state for choosing a user's company, departments and responsible city, plus flags
 * saying which of these may be edited. Setting SelectedCompany when a previous company exists asks
 * the user to confirm, then raises OnCompanyChanged or restores the old choice. Setting
 * SelectedDepartment always raises OnDepartmentChanged. A baseline list, fixed once through
 * SetInitedDepartments, lets DepartmentsEquals compare the current selection against it. It reads
 * the multi-select collection or the single selection, depending on CanAddMultipleDepartments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Common.Extensions;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Resources;

namespace welbeTra.Core.Units.Users.Models
{
	public class UserCompanyDepartmentData : MvxNotifyPropertyChanged
	{
		private List<CompanyEntity> _companies;
		private CompanyEntity _selectedCompany;
		private List<DepartmentEntity> _departments;
		private MvxObservableCollection<DepartmentEntity> _selectedDepartments = new MvxObservableCollection<DepartmentEntity>();
		private DepartmentEntity _selectedDepartment;
		private bool _canAddMultipleDepartments;
		private bool _canAddWithoutDepartments;

		private bool _canSelectCompany;
		private bool _canSelectDepartments;
		private bool _canChangeServiceZone;

		private CityCollection _responsibleCities;
		private CityPOCO _selectedResponsibleCity;
		private bool _canSelectResponsibleCity;

		public List<DepartmentEntity> InitedDepartments { get; private set; }

		public event EventHandler<CompanyEntity> OnCompanyChanged;
		public event EventHandler<DepartmentEntity> OnDepartmentChanged;

		public void SetInitedDepartments(List<DepartmentEntity> initedDepartments)
		{
			// The first non-null list becomes the fixed baseline, and later calls are ignored. A
			// null argument leaves it unset, so a later call can still set it.
			if (InitedDepartments != null) return;

			InitedDepartments = initedDepartments;
		}

		/// <summary>
		/// Writes the field directly and skips the setter. No confirmation prompt appears and
		/// OnCompanyChanged is not raised; only bindings are notified.
		/// </summary>
		public void SetSelectedCompany(CompanyEntity selectedCompany)
		{
			this._selectedCompany = selectedCompany;
			RaisePropertyChanged(nameof(SelectedCompany));
		}

		/// <summary>
		/// Collects the baseline ids and the current ids and hands both to UnorderedEqual. If the
		/// baseline was never set, init is null and is passed through as is.
		/// </summary>
		public bool DepartmentsEquals()
		{
			var init = InitedDepartments?.Select(x => x.Id);

			if (this.CanAddMultipleDepartments)
			{
				var compare = SelectedDepartments?.Select(x => x.Id);

				return init.UnorderedEqual(compare);
			}
			else
			{
				// In single mode the current selection becomes a one-item list, or an empty list
				// when nothing is selected.
				var compare = SelectedDepartment != null
							 ? new List<string>() { SelectedDepartment.Id }
							 : new List<string>();

				return init.UnorderedEqual(compare);
			}
		}

		#region COMPANIES

		public List<CompanyEntity> Companies { get => _companies; set => SetProperty(ref _companies, value); }
		public CompanyEntity SelectedCompany
		{
			get => _selectedCompany;
			set
			{
				// Looks up the previous company by Id in Companies before the field changes. If
				// the old selection is missing from Companies, prevCompany is null and no prompt
				// appears.
				var prevCompany = Companies?.FirstOrDefault(x => x.Id == SelectedCompany?.Id);
				SetProperty(ref _selectedCompany, value);

				// CheckChangeCompany is async void, so the setter returns before the user answers.
				// Until then the property already holds the new value.
				CheckChangeCompany(value, prevCompany);
			}
		}

		async void CheckChangeCompany(CompanyEntity company, CompanyEntity prevCompany)
		{
			// When there is no previous company, or the new value is null, OnCompanyChanged fires
			// at once, with null in the second case.
			if (prevCompany != null && !(company is null))
			{
				// Reselecting the same company only refreshes bindings and raises no event.
				if (company == prevCompany) RaisePropertyChanged(nameof(SelectedCompany));
				else if (await Mvx.Resolve<IUserInteractionService>()
								  .ConfirmAsync(Translator.GetText("ChangeCompanyAlertText")))
				{
					this.OnCompanyChanged?.Invoke(this, company);
				}
				else
				{
					// The field is reset first so that the setter call below finds prevCompany as
					// the previous company too. Trace: SetProperty sees no change, then
					// CheckChangeCompany(prev, prev) takes the same-company branch and raises
					// PropertyChanged, so the view snaps back without asking again.
					this._selectedCompany = prevCompany;
					this.SelectedCompany = prevCompany;
				}
			}
			else
			{
				this.OnCompanyChanged?.Invoke(this, company);
			}
		}

		#endregion

		#region DEPARTMENTS

		public List<DepartmentEntity> Departments { get => _departments; set => SetProperty(ref _departments, value); }
		/// <summary>
		/// Starts as an empty collection. It is read by DepartmentsEquals only while
		/// CanAddMultipleDepartments is true.
		/// </summary>
		public MvxObservableCollection<DepartmentEntity> SelectedDepartments { get => _selectedDepartments; set => SetProperty(ref _selectedDepartments, value); }
		public DepartmentEntity SelectedDepartment
		{
			get => _selectedDepartment; set
			{
				SetProperty(ref _selectedDepartment, value);
				// Fires on every assignment, even when SetProperty found the value unchanged, and
				// also for null.
				OnDepartmentChanged?.Invoke(this, value);
			}
		}

		/// <summary>
		/// Chooses whether DepartmentsEquals compares SelectedDepartments or SelectedDepartment
		/// against the baseline.
		/// </summary>
		public bool CanAddMultipleDepartments
		{
			get => _canAddMultipleDepartments;
			set => SetProperty(ref _canAddMultipleDepartments, value);
		}

		public bool CanAddWithoutDepartments
		{
			get => _canAddWithoutDepartments;
			set => SetProperty(ref _canAddWithoutDepartments, value);
		}

		#endregion

		#region CAN WRITE

		/// <summary>
		/// The editing flags in this region and the next are plain bindable values, and no logic in
		/// this class reads them.
		/// </summary>
		public bool CanSelectCompany
		{
			get => _canSelectCompany;
			set => SetProperty(ref _canSelectCompany, value);
		}

		public bool CanSelectDepartments
		{
			get => _canSelectDepartments;
			set => SetProperty(ref _canSelectDepartments, value);
		}

		public bool CanChangeServiceZone
		{
			get => _canChangeServiceZone;
			set => SetProperty(ref _canChangeServiceZone, value);
		}

		#endregion

		#region RESPONSIBLE CITIES

		public CityCollection ResponsibleCities { get => _responsibleCities; set => SetProperty(ref _responsibleCities, value); }
		public CityPOCO SelectedResponsibleCity { get => _selectedResponsibleCity; set => SetProperty(ref _selectedResponsibleCity, value); }
		public bool CanSelectResponsibleCity
		{
			get => _canSelectResponsibleCity;
			set => SetProperty(ref _canSelectResponsibleCity, value);
		}
		#endregion

	}

}
