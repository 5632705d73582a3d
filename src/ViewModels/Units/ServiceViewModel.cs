/*
 * Creates or edits a service record. Prepare reads the operation and id. Initialize then loads
 * categories and departments and, for an update, the service and its department price rows into
 * bindable properties. The user builds department price rows from a chosen department, a typed
 * price and materials picked on another screen; picked materials and row removals arrive as
 * messenger messages. Save and close both use NeedUpdate, which compares the current fields and
 * row ids with the loaded values, and SaveChanges, which validates the input and sends a create or
 * update request. Prepare runs before Initialize, which branches on the operation and id it
 * stores.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Materials.Collections;
using welbeTra.Core.Units.Materials.Models;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Models;
using welbeTra.Core.Units.Services.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Lists;

namespace welbeTra.Core.ViewModels.Units
{
	public class ServiceViewModel : BaseViewModel
	{
		#region Services & Data

		private readonly IServiceCacheService _serviceCacheService;
		private readonly IServiceCategoryCacheService _serviceCategoryCacheService;
		private readonly IDepartmentCacheService _departmentCacheService;
		private readonly IDepartmentServiceInfoCacheService _departmentServiceInfoCacheService;
		private readonly IServiceOperationService _serviceOperationService;
		private readonly IPermissionService _permissionService;

		private string _serviceId;
		private Operation _operation;
		private ServiceEntity _service;

		/// <summary>
		/// Department price rows as loaded by Initialize for an update; it stays null on create.
		/// NeedUpdate compares row ids against this list.
		/// </summary>
		private List<DepartmentService> _departmentServiceInfos;

		#endregion

		#region Binding Data

		private string _name;
		private string _code;
		private string _externalId;
		private string _remark;
		private string _defaultPrice;
		private bool _isDiscountAllowed;
		private List<ServiceCategoryEntity> _categories;
		private ServiceCategoryEntity _selectedCategory;
		/// <summary>
		/// Holds the materials picked for the next department row; AddDepartmentServiceInfoCommand
		/// clears it once the row is added.
		/// </summary>
		private MaterialCollection _materials = new MaterialCollection(welbeTra.Core.Units.Materials.Comparers.MaterialComparer.Instance);

		private MvxObservableCollection<DepartmentEntity> _departments;
		private DepartmentEntity _selectedDepartment;
		private MvxObservableCollection<DepartmetnServicePOCO> _departmentServices;
		private string _departmentPrice;

		private IsActiveData _isActiveData = new IsActiveData();
		/// <summary>
		/// Starts true and is set false only when a loaded service's category is not editable.
		/// </summary>
		private bool _editableData = true;

		#endregion

		#region Commands
		private MvxAsyncCommand _addDepartmentServiceInfoCommand;
		private MvxAsyncCommand _pickUpMaterialsCommand;
		private MvxAsyncCommand _saveCommand;
		private MvxCommand _closeCommand;
		#endregion

		#region Constructors

		public ServiceViewModel(IServiceCacheService serviceCacheService,
			IServiceCategoryCacheService serviceCategoryCacheService,
			IDepartmentCacheService departmentCacheService,
			IDepartmentServiceInfoCacheService departmentServiceInfoCacheService,
			IServiceOperationService serviceOperationService,
			IPermissionService permissionService)
		{
			_serviceCacheService = serviceCacheService;
			_serviceCategoryCacheService = serviceCategoryCacheService;
			_departmentCacheService = departmentCacheService;
			_departmentServiceInfoCacheService = departmentServiceInfoCacheService;
			_serviceOperationService = serviceOperationService;
			_permissionService = permissionService;

			// Tokens are kept in Subscriptions; a picked material goes through AddMaterial's
			// duplicate check, and a remove message drops the matching row from
			// DepartmentServices.
			Subscriptions.Add(Messenger.Subscribe<PickUpMaterialMessage>(async msg => await AddMaterial(msg.Material)));
			Subscriptions.Add(Messenger.Subscribe<RemoveDepartmentServiceMessage>(msg => RemoveDepartmentServiceInfo(msg.DepartmentService)));
		}

		#endregion

		#region Localization
		protected override void RefreshLocale()
		{
			Title = GetText("ServiceTitle");

			base.RefreshLocale();
		}
		#endregion

		#region Navigation
		public override void Prepare(ViewModelParameter parameter)
		{
			base.Prepare(parameter);

			// The operation decides between create and update, and Id is the service id that
			// Initialize loads and SaveChanges sends.
			var param = parameter.Deserialize<ViewModelOperationParameter>();

			_operation = param.Operation;
			_serviceId = param.Id;
		}

		public async override Task Initialize()
		{
			await base.ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
			{
				var categories = await _serviceCategoryCacheService.GetServiceCategories();
				var departments = await _departmentCacheService.GetDepartments();

				Departments = new MvxObservableCollection<DepartmentEntity>(departments);

				// On create no service is loaded, so _service and DepartmentServices stay null;
				// CheckFields relies on the null _service to treat the record as new.
				if (_operation == Operation.Create)
				{
					Categories = categories.Where(x => x.CanEdit).ToList();
					return;
				}

				_service = await _serviceCacheService.GetService(_serviceId);

				Name = _service.Name;
				Code = _service.Code;
				ExternalId = _service.ExtId;
				Remark = _service.Remark;
				// Formatted with the invariant culture, the same format CheckFields uses, so an
				// unchanged price of 12.5 reads "12.5" on both sides and is not seen as a change.
				DefaultPrice = _service.DefaultPrice.ToString(CultureInfo.InvariantCulture);
				IsDiscountAllowed = _service.IsDiscountAllowed;
				IsActiveData.SetIsActive(_service.IsActive);

				if (string.IsNullOrEmpty(_service.CategoryId))
					Categories = categories.Where(x => x.CanEdit).ToList();
				else
				{
					// The service's own category is kept even when it is not editable, so it can
					// still be shown as selected.
					Categories = categories.Where(x => x.CanEdit || x.Id == _service.CategoryId).ToList();
					SelectedCategory = Categories?.FirstOrDefault(x => x.Id == _service.CategoryId);
				}

				_departmentServiceInfos = await _departmentServiceInfoCacheService.GetDepartmentServiceInfo(_serviceId);
				DepartmentServices = new MvxObservableCollection<DepartmetnServicePOCO>(_departmentServiceInfos.Select(x => new DepartmetnServicePOCO(x)));

				// A non-editable category locks both the data and the view; otherwise a missing
				// edit permission for services locks only the view.
				if (SelectedCategory != null && !SelectedCategory.CanEdit)
				{
					EditableData = false;
					CanEditView = false;
				}
				else if (!_permissionService.CanEditData(DataItem.Services))
				{
					CanEditView = false;
				}
			});
		}

    #endregion

    #region Binding
    public string Name
		{
			get { return _name; }
			set { SetProperty(ref _name, value); }
		}

		public string Code
		{
			get { return _code; }
			set { SetProperty(ref _code, value); }
		}

		public string ExternalId
		{
			get { return _externalId; }
			set { SetProperty(ref _externalId, value); }
		}

		public string Remark
		{
			get { return _remark; }
			set { SetProperty(ref _remark, value); }
		}

		public string DefaultPrice
		{
			get { return _defaultPrice; }
			set { SetProperty(ref _defaultPrice, value); }
		}

		public bool IsDiscountAllowed
		{
			get { return _isDiscountAllowed; }
			set { SetProperty(ref _isDiscountAllowed, value); }
		}

		public List<ServiceCategoryEntity> Categories
		{
			get { return _categories; }
			set { SetProperty(ref _categories, value); }
		}

		public ServiceCategoryEntity SelectedCategory
		{
			get { return _selectedCategory; }
			set { SetProperty(ref _selectedCategory, value); }
		}

		public MaterialCollection Materials
		{
			get { return _materials; }
			set { SetProperty(ref _materials, value); }
		}

		public MvxObservableCollection<DepartmentEntity> Departments
		{
			get { return _departments; }
			set { SetProperty(ref _departments, value); }
		}

		public DepartmentEntity SelectedDepartment
		{
			get { return _selectedDepartment; }
			set { SetProperty(ref _selectedDepartment, value); }
		}

		public MvxObservableCollection<DepartmetnServicePOCO> DepartmentServices
		{
			get { return _departmentServices; }
			set { SetProperty(ref _departmentServices, value); }
		}

		public string DepartmentPrice
		{
			get { return _departmentPrice; }
			set { SetProperty(ref _departmentPrice, value); }
		}

		public IsActiveData IsActiveData
		{
			get { return _isActiveData; }
			set { SetProperty(ref _isActiveData, value); }
		}

		public bool EditableData
		{
			get { return _editableData; }
			set { SetProperty(ref _editableData, value); }
		}

		#endregion

		#region Commands

		public IMvxAsyncCommand AddDepartmentServiceInfoCommand
		{
			get
			{
				// Checks run in a fixed order: a department must be chosen, a price entered, the
				// price must parse and the department must not already have a row; each failure
				// shows its own alert and adds nothing.
				return _addDepartmentServiceInfoCommand ?? (_addDepartmentServiceInfoCommand = new MvxAsyncCommand(async () =>
				{
					if (SelectedDepartment == null)
					{
						await AsyncAlertFromResources("ChooseDepartmentErrorText");
						return;
					}

					if (string.IsNullOrEmpty(DepartmentPrice))
					{
						await AsyncAlertFromResources("AddPriceErrorText");
						return;
					}

					// NumberStyles.Float with the invariant culture accepts "12.5" and "1.5e2"
					// (150) but rejects "12,5", because thousands separators are not allowed.
					if (!double.TryParse(DepartmentPrice, NumberStyles.Float, CultureInfo.InvariantCulture, out var depPrice))
					{
						await AsyncAlertFromResources("IncorrectPriceErrorText");
						return;
					}

					if (DepartmentServices?.FirstOrDefault(x => x.DepartmentId == SelectedDepartment.Id) != null)
					{
						await AsyncAlertFromResources("DepartmentServiceIsAlreadyExistsErrorText");
						return;
					}

					await base.ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
					{
						// The row snapshots the current materials, joining their names as "A; B"
						// for display and keeping their ids for saving.
						var departmentService = new DepartmetnServicePOCO
						{
							Department = SelectedDepartment.Name,
							DepartmentId = SelectedDepartment.Id,
							Price = depPrice,
							Materials = string.Join("; ", Materials.Select(x => x.Name)),
							MaterialIds = Materials.Select(x => x.Id).ToList()
						};

						// DepartmentServices is null for a new service until its first row is
						// added.
						if (DepartmentServices == null)
						{
							DepartmentServices = new MvxObservableCollection<DepartmetnServicePOCO>(new[] { departmentService });
						}
						else
						{
							DepartmentServices.Add(departmentService);
						}

						// Clears the inputs so the next row starts empty.
						Materials.Clear();
						DepartmentPrice = string.Empty;
						SelectedDepartment = null;
					});
				}));
			}
		}

		public IMvxAsyncCommand PickUpMaterialsCommand
		{
			get
			{
				return _pickUpMaterialsCommand ?? (_pickUpMaterialsCommand = new MvxAsyncCommand(async () =>
				{
					await NavigationService.Navigate<PickupMaterialsViewModel>();
				}));
			}
		}

		public IMvxAsyncCommand SaveCommand
		{
			get
			{
				return _saveCommand ?? (_saveCommand = new MvxAsyncCommand(async () =>
				{
					// An update with nothing changed closes without a request; a create always
					// goes through SaveChanges and its validation.
					if (_operation == Operation.Update && !NeedUpdate())
					{
						await NavigationService.Close(this);
						return;
					}

					var saveResult = await SaveChanges();

					if (saveResult)
					{
						await NavigationService.Close(this);
					}
				}));
			}
		}

		public override System.Windows.Input.ICommand CloseCommand
		{
			get
			{
				// Closes only when CanClose allows it.
				return _closeCommand ?? (_closeCommand = new MvxCommand(async () =>
				{
					var canClose = await CanClose();
					if (canClose)
					{
						await NavigationService.Close(this);
					}
				}));
			}
		}

		/// <summary>
		/// Read-only or unchanged views close at once. If the user declines to save, the view
		/// closes and the edits are dropped. If the user accepts, it closes only when the save
		/// succeeds.
		/// </summary>
		public async override Task<bool> CanClose()
		{
			if (!CanEditView)
				return true;

			if (!NeedUpdate())
				return true;

			bool result = await UserInteractionService.ConfirmAsync(GetText("SaveAlertString"));
			if (!result)
				return true;

			return await SaveChanges();
		}

		#endregion

		#region HelpMethods

		private void RemoveDepartmentServiceInfo(DepartmetnServicePOCO departmentService)
		{
			DepartmentServices.Remove(departmentService);
		}

		private bool NeedUpdate()
		{
			bool isFieldChanged = CheckFields();
			if (isFieldChanged)
				return true;

			// Only row ids are compared, ignoring order, so this detects rows being added or
			// removed against the loaded list.
			var departmentServiceInfoIds = _departmentServiceInfos?.Select(x => x.DepartmentServiceView.Id);
			var departmentServiceIds = DepartmentServices?.Select(x => x.Id);
			var needSave = !departmentServiceInfoIds.UnorderedEqual(departmentServiceIds);

			return needSave;
		}

		private bool CheckFields()
		{
			// For a new service, any non-blank text field, a chosen category, the discount flag or
			// the active flag counts as a change.
			if (_service == null)
				return !(string.IsNullOrWhiteSpace(Name)
					&& string.IsNullOrWhiteSpace(Code)
					&& string.IsNullOrWhiteSpace(ExternalId)
					&& string.IsNullOrWhiteSpace(Remark)
					&& string.IsNullOrWhiteSpace(DefaultPrice)
					&& string.IsNullOrWhiteSpace(SelectedCategory?.Id)
					&& !IsDiscountAllowed && !IsActiveData.IsActive);

			// For a loaded service, each field is compared with the stored value. The price is
			// compared as an invariant string, so typing "12.50" against a stored 12.5 ("12.5")
			// counts as a change.
			return Name != _service.Name
				 || Code != _service.Code
				 || ExternalId != _service.ExtId
				 || Remark != _service.Remark
				 || DefaultPrice != _service.DefaultPrice.ToString(CultureInfo.InvariantCulture)
				 || IsDiscountAllowed != _service.IsDiscountAllowed
				 || _service.CategoryId != SelectedCategory?.Id
				 || _service.IsActive != IsActiveData.IsActive;
		}

		private async Task AddMaterial(MaterialPOCO material)
		{
			// Materials are matched by Id; a repeat pick shows an alert instead of being inserted.
			if (Materials.FirstOrDefault(x => x.Id == material.Id) != null)
			{
				await AsyncAlertFromResources("CurrentItemAlreadyInsertedText");
			}
			else
			{
				Materials.InsertItem(material);
			}
		}

		private async Task<bool> SaveChanges()
		{
			// Name and category are required before the price is checked or any request is sent.
			if (string.IsNullOrWhiteSpace(Name))
			{
				await AsyncAlertFromResources("EmptyServiceNameErrorText");
				return false;
			}

			if (SelectedCategory == null)
			{
				await AsyncAlertFromResources("ChooseCategoryErrorText");
				return false;
			}

			// A blank default price is saved as 0; a non-blank one must parse, by the same rules
			// as the department price.
			var defPrice = 0.0d;
			if (!string.IsNullOrWhiteSpace(DefaultPrice) && !double.TryParse(DefaultPrice, NumberStyles.Float, CultureInfo.InvariantCulture, out defPrice))
			{
				await AsyncAlertFromResources("IncorrectPriceErrorText");
				return false;
			}

			// Becomes true only after the server reports success, so the callers close the view
			// only then.
			var saveResult = false;
			await base.ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
			{
				// Built from the bound fields; DepartmentServiceInfos is null when no row list
				// exists yet.
				var service = new Service
				{
					Id = _serviceId,
					Name = Name,
					DefaultPrice = defPrice,
					Code = Code,
					CategoryId = SelectedCategory.Id,
					ExtId = ExternalId,
					IsDiscountAllowed = IsDiscountAllowed,
					Remark = Remark,
					IsActive = IsActiveData.IsActive,
					DepartmentServiceInfos = DepartmentServices?.Select(x => x.ToDepartmentServiceInfo()).ToList()
				};

				if (_operation == Operation.Create)
				{
					var createResult = await _serviceOperationService.CreateService(service);

					if (createResult.OperationSucceeded == false)
					{
						// On failure the returned Result is used as the resource key for the
						// alert, and saveResult stays false.
						await AsyncAlertFromResources(createResult.Result);
						return;
					}

					saveResult = true;
					return;
				}

				// Any operation other than Create is sent as an update using the id from Prepare.
				var updateResult = await _serviceOperationService.UpdateService(service);

				if (updateResult.OperationSucceeded == false)
				{
					await AsyncAlertFromResources(updateResult.Result);
					return;
				}

				saveResult = true;
			});

			return saveResult;
		}
		#endregion
	}
}
