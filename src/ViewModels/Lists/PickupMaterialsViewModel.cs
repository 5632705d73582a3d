/*
 * Turns selecting a material in a list into a pickup. The class inherits its list behaviour from
 * its base and only replaces the selection command. On selection it first publishes a
 * PickUpMaterialMessage through the MvvmCross messenger, then removes the chosen item from
 * ItemsSource.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Units.Materials.Models;
using welbeTra.Core.Units.Materials.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using MvvmCross.Platform;
using welbeTra.Core.ViewModels.Abstract;

namespace welbeTra.Core.ViewModels.Lists
{
    public class PickupMaterialsViewModel : BaseMaterialsListViewMode
    {
        #region Fields

        /// <summary>
        /// Backing field for SelectionChangedCommand, which stays null until the property is first
        /// read.
        /// </summary>
        private MvxAsyncCommand<MaterialPOCO> _selectionChangedCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Hands the materials cache, category cache and permission services unchanged to the base
        /// class and adds no state of its own.
        /// </summary>
        public PickupMaterialsViewModel(IMaterialsCacheService materialsCacheService,
            IMaterialCategoryCacheService materialCategoryCacheService,
            IPermissionService permissionService) :
            base(materialsCacheService, materialCategoryCacheService, permissionService)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Built lazily on first access and then kept in the field, so every later read returns the
        /// same command instance.
        /// </summary>
        public override IMvxAsyncCommand<MaterialPOCO> SelectionChangedCommand => _selectionChangedCommand ??
                                                                                  (_selectionChangedCommand =
                                                                                      new MvxAsyncCommand<MaterialPOCO>(
                                                                                              async item =>
                                                                                              {
                                                                                                  // Resolves the messenger from the Mvx container on
                                                                                                  // each selection and sends a message carrying this
                                                                                                  // view model as sender plus the selected item.
                                                                                                  Mvx.Resolve<
                                                                                                          IMvxMessenger>()
                                                                                                      .Publish(new
                                                                                                          PickUpMaterialMessage
                                                                                                          (
                                                                                                              this,
                                                                                                              item));

                                                                                                  // Runs after publishing, so the message goes out
                                                                                                  // before the selected material leaves this list.
                                                                                                  ItemsSource.Remove(
                                                                                                      item);
                                                                                              }));

        #endregion
    }
}
