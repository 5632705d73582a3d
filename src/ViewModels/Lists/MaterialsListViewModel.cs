/*
 * Keeps a filtered list of materials current by listening to the notification hub, which the
 * constructor subscribes to and OnDestroy unsubscribes from. Each incoming batch is split by the
 * current active flag, search words and category. Matching items are passed to ItemsSource, and
 * the ids of the others are removed from it. A command opens the material screen in create mode.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Units;
using MvvmCross.Core.ViewModels;
using System.Linq;
using welbeTra.Core.Units.Materials.Services.Abstractions;
using welbeTra.Core.Units.Materials.DbViews;
using welbeTra.Core.Units.Permissions.Abstractions;
using System.Collections.Generic;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.ViewModels.Lists
{
	public class MaterialsListViewModel : BaseMaterialsListViewMode
	{
		private readonly INotificationHubService _notificationHubService;
		private MvxAsyncCommand _addNewMaterialCommand;

		public MaterialsListViewModel(INotificationHubService notificationHubService,
		IMaterialsCacheService materialsCacheService,
		IMaterialCategoryCacheService materialCategoryCacheService, 
		IPermissionService permissionService) 
			: base(materialsCacheService, materialCategoryCacheService, permissionService)
		{
			_notificationHubService = notificationHubService;
			// The hub holds this handler until OnDestroy removes it.
			_notificationHubService.OnMaterialsChanged += MaterialsChanged;
		}

		protected override void RefreshLocale()
		{
			Title = GetText("MaterialsTitle");

			base.RefreshLocale();
		}

		private void MaterialsChanged(object sender, IEnumerable<MaterialView> materials)
		{
			if (materials == null || !materials.Any())
				return;

			// Repeated spaces give no empty parts. With no search text the search condition passes for every item.
			var searchParts = SearchText?.SearchWords();
			// The two filters are exact complements, so every item lands in one list. Example:
			// with SelectedIsActive true, no search and no category, an active item is kept and an
			// inactive one is removed. Name matching is case-sensitive.
			var newMaterials = materials.Where(x =>
				 x.IsActive == SelectedIsActive && (searchParts?.Any(s => x.Name.Contains(s)) != false) &&
				(SelectedMaterialCategory == null || SelectedMaterialCategory.Id == x.MaterialCategoryId)).ToList();
			var materialsToSkip = materials.Where(x =>
				 x.IsActive != SelectedIsActive || (searchParts?.Any(s => x.Name.Contains(s)) == false) ||
				 (SelectedMaterialCategory != null && SelectedMaterialCategory.Id != x.MaterialCategoryId)).Select(x=>x.Id).ToList();

			// Ids are removed first, so a changed item that no longer matches leaves the list. If
			// ItemsSource is null, the batch is dropped.
			ItemsSource?.Remove(materialsToSkip);
			ItemsSource?.HandleRange(newMaterials);
		}

		public IMvxAsyncCommand AddNewMaterialCommand
		{
			get
			{
				// Built on first access and reused afterwards.
				return _addNewMaterialCommand ?? (_addNewMaterialCommand = new MvxAsyncCommand(async () =>
				{
					await NavigationService.Navigate<MaterialViewModel, ViewModelParameter>(
						new ViewModelParameter(new ViewModelOperationParameter
						{
							Operation = Operation.Create
						}));
				}));
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			_notificationHubService.OnMaterialsChanged -= MaterialsChanged;
		}
	}
}
