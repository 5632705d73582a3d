/*
 * Edits a single material, either creating a new one or updating an existing one. Prepare reads
 * the operation and material id from the navigation parameter. Initialize then loads categories
 * from the cache. For updates it also copies the cached material's fields into the bound
 * properties and decides whether editing is allowed. SaveCommand and the close path both use
 * CheckFields to detect changes and SaveChanges to validate the input and send it to the operation
 * service. Closing with unsaved changes asks the user and, on confirmation, saves before the view
 * may close.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Materials.Entities;
using welbeTra.Core.Units.Materials.Models;
using welbeTra.Core.Units.Materials.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.ViewModels.Abstract;

namespace welbeTra.Core.ViewModels.Units
{
    public class MaterialViewModel : BaseViewModel
    {
        private readonly IMaterialsCacheService _materialsCacheService;
        private readonly IMaterialCategoryCacheService _materialCategoryCacheService;
        private readonly IMaterialOperationService _materialOperationService;
        private readonly IPermissionService _permissionService;

        /// <summary>
        /// Set in Prepare and sent as the model Id on save for both Create and Update operations.
        /// </summary>
        private string _materialId;

        /// <summary>
        /// Starts true and is cleared only when the loaded material belongs to a category whose
        /// CanEdit is false.
        /// </summary>
        private bool _editableData = true;
        private Operation _operation;
        /// <summary>
        /// Stays null for Create, and CheckFields uses that null to choose the new-material
        /// comparison instead of comparing against a loaded entity.
        /// </summary>
        private MaterialEntity _material;
        private MvxObservableCollection<MaterialCategoryEntity> _materialCategories;

        private MaterialCategoryEntity _selectedMaterialCategory;
        private string _name;
        private string _code;
        private string _description;
        private string _externalId;
        /// <summary>
        /// Created up front so IsActiveData.IsActive can be read before Initialize and for a new
        /// material, which never calls SetIsActive.
        /// </summary>
        private IsActiveData _isActiveData = new IsActiveData();

        private MvxAsyncCommand _saveCommand;
        private MvxCommand _closeCommand;

        public MaterialViewModel(IMaterialsCacheService materialsCacheService,
                                 IMaterialCategoryCacheService materialCategoryCacheService,
                                 IMaterialOperationService materialOperationService,
                                 IPermissionService permissionService)
        {
            _materialsCacheService = materialsCacheService;
            _materialCategoryCacheService = materialCategoryCacheService;
            _materialOperationService = materialOperationService;
            _permissionService = permissionService;
        }

        protected override void RefreshLocale()
        {
            Title = GetText("MaterialTitle");
            base.RefreshLocale();
        }

        #region Navigation
        /// <summary>
        /// Must run before Initialize, which branches on _operation and loads by _materialId.
        /// </summary>
        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);
            var parameters = parameter.Deserialize<ViewModelOperationParameter>();
            _operation = parameters.Operation;
            _materialId = parameters.Id;
        }

        public override async Task Initialize()
        {
            // Fetched for both branches, since each one builds the selectable category list from
            // it.
            var materialCategories = await _materialCategoryCacheService.GetMaterialCategories();

            if (_operation == Operation.Create)
            {
                // A new material may only be placed in categories the user can edit.
                MaterialCategories = new MvxObservableCollection<MaterialCategoryEntity>(materialCategories.Where(x => x.CanEdit));
            }
            else
            {
                _material = await _materialsCacheService.GetMaterial(_materialId);
                Name = _material.Name;
                Code = _material.Code;
                Description = _material.Description;
                ExternalId = _material.ExtId;
                IsActiveData.SetIsActive(_material.IsActive);
                // For an update, the material's current category is kept even when CanEdit is
                // false, so it can still be shown as selected. For example, a non-editable
                // category with the same Id as the material's CategoryId stays in the list, while
                // other non-editable ones are dropped.
                MaterialCategories = string.IsNullOrEmpty(_material.CategoryId) 
                    ? new MvxObservableCollection<MaterialCategoryEntity>(materialCategories.Where(x => x.CanEdit))
                    : new MvxObservableCollection<MaterialCategoryEntity>(materialCategories.Where(x => x.CanEdit || x.Id == _material.CategoryId));
                // Is null when CategoryId is empty or absent from the cached categories.
                // SaveChanges then rejects the save until a category is picked.
                SelectedMaterialCategory = MaterialCategories?.FirstOrDefault(x => x.Id == _material.CategoryId);


                // When the stored category is not in the list, only the permission check below
                // applies.

                if (SelectedMaterialCategory != null && !SelectedMaterialCategory.CanEdit)
                {
                    // A non-editable category locks both the fields and the whole view.
                    EditableData = false;
                    CanEditView = false;
                }
                else if (!_permissionService.CanEditData(DataItem.Services))
                {
                    // Missing edit permission for DataItem.Services locks only the view and leaves
                    // EditableData true.
                    CanEditView = false;
                }
            }
        }
        #endregion

        #region Observable Properties
        public bool EditableData
        {
            get => _editableData;
            set => SetProperty(ref _editableData, value);
        }

        public MvxObservableCollection<MaterialCategoryEntity> MaterialCategories
        {
            get => _materialCategories;
            set => SetProperty(ref _materialCategories, value);
        }
        public MaterialCategoryEntity SelectedMaterialCategory
        {
            get => _selectedMaterialCategory;
            set => SetProperty(ref _selectedMaterialCategory, value);
        }

        public IsActiveData IsActiveData
        {
            get => _isActiveData;
            set => SetProperty(ref _isActiveData, value);
        }
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }
        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }
        public string ExternalId
        {
            get => _externalId;
            set => SetProperty(ref _externalId, value);
        }
        #endregion

        #region Commands
        #region Save
        /// <summary>
        /// Used by both SaveCommand and CanClose, so both share one definition of a change.
        /// </summary>
        private bool NeedUpdate()
        {
            return CheckFields();
        }

        private bool CheckFields()
        {
            // A new material counts as changed when any of name, description, code or category is
            // filled, or when IsActive is off; an update compares against the loaded entity.
            // ExternalId is not compared for a new material, so filling only it neither triggers
            // the save prompt nor a save on SaveCommand.
            return _material == null
                ? !(string.IsNullOrWhiteSpace(Name) && string.IsNullOrWhiteSpace(Description) && 
                string.IsNullOrWhiteSpace(Code) && string.IsNullOrWhiteSpace(SelectedMaterialCategory?.Id)) || !IsActiveData.IsActive
                : !(Name == _material.Name && Description == _material.Description && 
                SelectedMaterialCategory?.Id == _material.CategoryId && Code == _material.Code &&
                ExternalId == _material.ExtId) || _material.IsActive != IsActiveData.IsActive;
        }

        /// <summary>
        /// Returns true only when the service reports success. Validation failures and service
        /// errors show an alert and return false so the caller keeps the view open.
        /// </summary>
        private async Task<bool> SaveChanges()
        {
            // Name is checked first, so if both Name and category are missing only the name alert
            // appears.
            if (string.IsNullOrWhiteSpace(Name))
            {
                await AsyncAlertFromResources("EmptyMaterialErrorText");
                return false;
            }

            if (SelectedMaterialCategory == null)
            {
                await AsyncAlertFromResources("ChooseCategoryErrorText");
                return false;
            }

            // Written from inside the wrapped lambda and stays false if the lambda returns early
            // or the wrapper does not run it to completion.
            bool saveResult = false;
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                // Id carries _materialId even for Create, whatever value Prepare received.
                var materialModel = new Material
                {
                    Id = _materialId,
                    Name = Name,
                    Description = Description,
                    ExtId = ExternalId,
                    CategoryId = SelectedMaterialCategory?.Id,
                    Code = Code,
                    IsActive = IsActiveData.IsActive
                };

                TryResult<string> updateResult;
                // The Create branch returns inside the lambda, so updateResult is assigned only on
                // the update path.
                if (_operation == Operation.Create)
                {
                    var createResult = await _materialOperationService.CreateMaterial(materialModel);
                    if (!createResult.OperationSucceeded)
                    {
                        // On failure the result's text is passed to AsyncAlertFromResources as the
                        // alert to show.
                        await AsyncAlertFromResources(createResult.Result);
                        return;
                    }

                    saveResult = true;

                    return;
                }

                updateResult = await _materialOperationService.UpdateMaterial(materialModel);
                if (!updateResult.OperationSucceeded)
                {
                    await AsyncAlertFromResources(updateResult.Result);
                    return;
                }

                saveResult = true;
            });

            return saveResult;
        }

        public IMvxAsyncCommand SaveCommand => _saveCommand ?? (_saveCommand = new MvxAsyncCommand(async () =>
        {
            // An update with no changes closes without calling the service. A new material always
            // goes through validation, even when it is empty.
            if (_operation == Operation.Update && !NeedUpdate())
            {
                await NavigationService.Close(this);
                return;
            }

            var result = await SaveChanges();
            // On a failed save the view stays open so the user can correct the input after the
            // alert.
            if (result)
            {
                await NavigationService.Close(this);
            }
        }));
        #endregion

        #region Close
        /// <summary>
        /// Returns true without prompting when the view is read-only or nothing changed. Declining
        /// the prompt discards the edits and allows closing. Accepting saves first, and a failed
        /// save returns false to keep the view open.
        /// </summary>
        public override async Task<bool> CanClose()
        {
            if (!CanEditView) return true;

            if (!NeedUpdate()) return true;

            var confirmResult = await UserInteractionService.ConfirmAsync(GetText("DataChangedText"));
            if (!confirmResult) return true;

            var result = await SaveChanges();
            if (!result) return false;

            return true;
        }

        /// <summary>
        /// Runs the same CanClose check before closing, so the close button gets the
        /// discard-or-save prompt and stays open when the save fails.
        /// </summary>
        public override ICommand CloseCommand => _closeCommand ?? (_closeCommand = new MvxCommand(async () =>
        {
            var closeResult = await CanClose();
            if (!closeResult) return;

            await NavigationService.Close(this);
        }));
        #endregion
        #endregion
    }
}
