/*
 * Holds the bindable state of a callout order screen where each tab is an order in ItemsSource and
 * SelectedTab is the one shown. Tabs are added from a template built for the selected department
 * and removed by DeleteOrderFromTab. After each such change, SetSelectedCalloutLength and
 * RecalculateCalloutSum run again so the callout length and totals follow the tab count. Some
 * setters do more than store a value: SearchText starts a search, SelectedDepartment passes the
 * old and new department to HandleSelectedDepartment, and SelectedCity loads responsible users.
 * Each command is created on first read and cached in its backing field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Departments.Collections;
using welbeTra.Core.Units.Departments.Models;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Collections;
using welbeTra.Core.Units.Users.Models;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Orders.Entities;


namespace welbeTra.Core.ViewModels.Orders
{
	public partial class CallOrderViewModel : BaseViewModel
	{
		/// <summary>
		/// The tab is found by reference, and nothing changes when it is not in the list.
		/// Afterwards the tab at the same position is selected, or the new last tab if the removed
		/// one was last.
		/// </summary>
		async void DeleteOrderFromTab(OrderCompletionPOCO order)
		{
			if (ItemsSource == null) return;

			int index = ItemsSource.IndexOf(order);
			if (index < 0) return;

			ItemsSource.Remove(order);

			// Length and sum are recomputed before the new selection, so they already reflect the
			// shorter list.
			SetSelectedCalloutLength();
			RecalculateCalloutSum();

			// Example: three tabs, and the one at index 2 is removed. Count becomes 2, so index 1
			// is selected. Removing the only tab gives -1, and SelectedTab becomes null.
			int selectedIndex = index >= ItemsSource.Count ? ItemsSource.Count - 1 : index;
			SelectedTab = selectedIndex >= 0 ? ItemsSource[selectedIndex] : null;
		}

		#region Bindable Properties

		public MvxObservableCollection<OrderCompletionPOCO> ItemsSource
		{
			get
			{
				return _itemsSource;
			}
			set
			{
				SetProperty(ref _itemsSource, value);
			}
		}

		public IMvxAsyncCommand ClearSearchCommand
		{
			get
			{
				return _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(async () =>
				{
					// Going through the property also calls Search with an empty string, which
					// does nothing because the query is blank.
					SearchText = string.Empty;
                    SelectedCalloutServices?.Clear();
					await InitializeServices();
				}));
			}
		}

		public IMvxAsyncCommand AddNewTabCommand
		{
			get
			{
				return _addNewTabCommand ?? (_addNewTabCommand = new MvxAsyncCommand(async () =>
				{
                    await CreateNewTab();
				}));
			}
		}

		async Task CreateNewTab()
		{
			// A new tab is added only when a department is selected, since the tab's services and
			// discounts come from it.
			if (SelectedDepartment != null)
			{
				var order = await CreateTemplateForCallsOrder();
				// ItemsSource must already be set, or Add fails.
				ItemsSource.Add(order);

				// The new template may arrive without department; the missing value is taken from
				// the current selection, which must be non-null here.
				var lastCompletionPoco = ItemsSource.LastOrDefault();

				if (lastCompletionPoco != null)
				{
					if (lastCompletionPoco.DepartmentId == null)
					{
						lastCompletionPoco.DepartmentId = SelectedDepartment.Id;
					}
				}

				SelectedTab = order;

				// The callout length is chosen from the new tab count.
				SetSelectedCalloutLength();
				RecalculateCalloutSum();
			}
		}

		/// <summary>
		/// A blank order of the selected department that the current user may edit, with the
		/// discounts of the callout to choose from.
		/// </summary>
		async Task<OrderCompletionPOCO> CreateTemplateForCallsOrder()
		{
			var order = new OrderCompletionPOCO(new ViewModelOperationParameter { Operation = Operation.Create });
			// With no selected department, the template falls back to _departmentId.
			await order.Initialize(SelectedDepartment?.Id ?? _departmentId);
			// Initialize runs first because the permission reads the status it sets.
			order.EditOrderPermission = new EditOrderPermission { OrderStatus = order.Status, UserRole = _permissionService.Role };
			// Each tab gets its own collection over the shared discount views; a null _discounts
			// gives an empty list.
			order.DiscountsItemsSource = new MvxObservableCollection<OrderDiscountView>(_discounts ?? new List<OrderDiscountView>());
			return order;
		}

		/// <summary>
		/// Picks the callout length from _calloutLength by tab count. With 0 or 1 tabs it takes the
		/// first entry, which is 0 if the list is empty. With 2 to 8 tabs it takes the entry at
		/// Count - 1, so 3 tabs give _calloutLength[2]; eight tabs need at least eight entries.
		/// Above 8 tabs the length is fixed at 120.
		/// </summary>
		void SetSelectedCalloutLength()
		{
			if(ItemsSource == null) return;
			
            if (ItemsSource.Count == 0 || ItemsSource.Count == 1)
			{
				SelectedCalloutLength = _calloutLength.FirstOrDefault();
			}
			else if (ItemsSource.Count > 8)
			{
				SelectedCalloutLength = 120;
			}
			else
			{
                SelectedCalloutLength = _calloutLength[ItemsSource.Count - 1];
			}
		}

		public OrderCompletionPOCO SelectedTab
		{
			get
			{
				return _selectedTab;
			}
			set
			{
				SetProperty(ref _selectedTab, value);
			}
		}

		public string SearchText
		{
			get
			{
				return _searchText;
			}
			set
			{
				SetProperty(ref _searchText, value);

				// Search runs after SetProperty, on every change, and sees the new value.
				Search(value);
			}
		}

        async void Search(string query)
        {
            // Only queries of at least 3 characters, not blank and not starting with "#", start a
            // search; "ab" and "#123" do nothing.
            if (!string.IsNullOrWhiteSpace(query)
                && query.Length >= 3
                && !query.StartsWith("#"))
            {
				ExecuteSearchCommand(query);
            }
        }

		public DepartmentPOCO SelectedDepartment
		{
			get
			{
				return _selectedDepartment;
			}
			set
			{
                // The previous department is looked up before SetProperty overwrites the field, so
                // HandleSelectedDepartment receives both the old and the new value.
                var prevDepartment = DepartmentItemsSource
                    .FirstOrDefault(x => x.Id == _selectedDepartment?.Id);

				SetProperty(ref _selectedDepartment, value);
				HandleSelectedDepartment(value, prevDepartment);
			}
		}

		public long CalloutDate
		{
			get
			{
				return _calloutDate;
			}
			set
			{
				SetProperty(ref _calloutDate, value);
			}
		}

		public CityPOCO SelectedCity
		{
			get
			{
				return _selectedCity;
			}
			set
			{
				SetProperty(ref _selectedCity, value);

				// Clearing the city does not reload responsible users.
				if (value != null)
					InitResponsibleUsers();
			}
		}

		public long SelectedHour
		{
			get
			{
				return _selectedHour;
			}
			set
			{
				SetProperty(ref _selectedHour, value);
			}
		}

		public long SelectedMinute
		{
			get
			{
				return _selectedMinute;
			}
			set
			{
				SetProperty(ref _selectedMinute, value);
			}
		}

		public string BuildingName
		{
			get
			{
				return _buildingName;
			}
			set
			{
				SetProperty(ref _buildingName, value);
			}
		}

		public string BuildingNumber
		{
			get
			{
				return _buildingNumber;
			}
			set
			{
				SetProperty(ref _buildingNumber, value);
			}
		}

		public DateTime CreationDateTime
		{
			get
			{
				return _creationDateTime;
			}
			set
			{
				SetProperty(ref _creationDateTime, value);
			}
		}

		public string AddressComment
		{
			get
			{
				return _addressComment;
			}
			set
			{
				SetProperty(ref _addressComment, value);
			}
		}

		public List<int> CalloutLength
		{
			get
			{
				return _calloutLength;
			}
			set
			{
				SetProperty(ref _calloutLength, value);
			}
		}

		public int? SelectedCalloutLength
		{
			get
			{
				return _selectedCalloutLength;
			}
			set
			{
				SetProperty(ref _selectedCalloutLength, value);
			}
		}

		public IMvxAsyncCommand RefundCalloutCommand
		{
			get
			{
				return _refundCalloutCommand ?? (_refundCalloutCommand = new MvxAsyncCommand(async () =>
				{
						// IndexOf returns -1 when SelectedTab is not in the list. Otherwise the
						// command steps back one tab; for example, index 2 selects ItemsSource[1].
						var index = ItemsSource.IndexOf(SelectedTab);

						// On the first tab, or a tab not in the list, a fresh template replaces the
						// selection, keeping the current city or falling back to the first city, and
						// restoring the department matching _departmentId or the first one.
						if (index <= 0)
			            {
							var cityPoco = SelectedCity;

							if (SelectedCity == null)
							{
								cityPoco = CityItemsSource?.FirstOrDefault();
							}

							// The template becomes SelectedTab without being added to ItemsSource.
							SelectedTab = await CreateTemplateForCallsOrder();
			                SelectedCity = cityPoco;
							// The department is set after the city, and its setter then runs
							// HandleSelectedDepartment for the change.
							SelectedDepartment = DepartmentItemsSource.FirstOrDefault(x => x.Id == _departmentId) ?? DepartmentItemsSource.FirstOrDefault();
						}
						else
			            {
							SelectedTab = ItemsSource[--index];
			            }
				}));
			}
		}

		public IMvxAsyncCommand SaveCalloutCommand
		{
			get
			{
				return _saveCalloutCommand ?? (_saveCalloutCommand = new MvxAsyncCommand(async () =>
				{
					// The same checks and save as SaveOrderCalloutCommand.
					SaveOrderCalloutCommand.Execute(null);
				}));
			}
		}

		public IMvxAsyncCommand DeleteCalloutCommand
		{
			get
			{
				return _deleteCalloutCommand ?? (_deleteCalloutCommand = new MvxAsyncCommand(async () =>
				{
                    // An order that was never saved has no id and only leaves the tabs; a saved one
                    // is deleted on the server and locally.
                    if (!string.IsNullOrWhiteSpace(SelectedTab.Id))
                    {
                        // The server delete is awaited first; if it throws, the tab stays in the
                        // list.
                        await Mvx.Resolve<IOrderOperationService>().DeleteOrder(SelectedTab.Id);
                    }

                    DeleteOrderFromTab(SelectedTab);
				}));
			}
		}

		public IMvxAsyncCommand<DepartmentOrderServiceMaterialView> ServicePickUpDoubleClickCommand
		{
			get
			{
				return _servicePickUpDoubleClickCommand ?? (_servicePickUpDoubleClickCommand = new MvxAsyncCommand<DepartmentOrderServiceMaterialView>(async (item) =>
				{
					// Picking the same service again does not add a duplicate line. The tab is saved
					// with the callout; the total is recalculated afterwards.
					await SelectedTab.AddServiceToOrder(item);

                    RecalculateCalloutSum();
				}));
			}
		}

		public double OrderServicesAmount
		{
			get
			{
				// Adds every service line's Amount across all tabs, not only the selected one, and
				// recomputes on each read. Example: one tab with 10 and 5 and another with 20
				// gives 35.
				return ItemsSource.Sum(x => x.OrderServiceItemsSource.Sum(y => y.Amount));
			}
		}

		public double CalloutServicesPrice
		{
			get
			{
				// Without selected callout services the price is 0.
				return SelectedCalloutServices?.Sum(x => x.Service.Price) ?? 0;
			}
		}

		public double TotalAmount
		{
			get
			{
				// Example: callout services costing 30 plus order services totalling 35 give 65.
				return CalloutServicesPrice + OrderServicesAmount;
			}
		}

		public string SelectedServicesNames
		{
			get
			{
				return _selectedServicesNames;
			}
			set
			{
				SetProperty(ref _selectedServicesNames, value);
			}
		}

		#endregion
	}
}
