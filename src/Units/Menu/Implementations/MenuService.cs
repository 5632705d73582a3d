/*
 * Builds the side menu for a screen. GetMenuForViewModel picks a layout from the runtime type of
 * the given view model, and for the call-center dashboard also from the current role. Each entry
 * is a CoreMenuItem created on first access and cached in a field, and each item pulls in its own
 * cached MvxAsyncCommand, so every layout reuses the same item and command instances. The layout
 * methods give shared group items such as main, references, reports and documents a fresh SubItems
 * list on every call, so the last menu built sets the children seen through any earlier returned
 * list. Commands either navigate through the injected navigation service or resolve logout,
 * platform, Fr, profile, duty and user-interaction services from the Mvx container when they run.
 */
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Duties.Services.Abstractions;
using welbeTra.Core.Units.Fr.Services.Abstractions;
using welbeTra.Core.Units.Menu.Abstractions;
using welbeTra.Core.Units.Menu.Models;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.ViewModels;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Core.ViewModels.Financial;
using welbeTra.Core.ViewModels.Fr;
using welbeTra.Core.ViewModels.General;
using welbeTra.Core.ViewModels.Lists;
using welbeTra.Core.ViewModels.Reports;
using System;
using System.Collections.Generic;
using System.Linq;

namespace welbeTra.Core.Units.Menu.Implementations
{
    /// <summary>
    /// Implements IMenuService. Its only mutable state is the cached item and command fields, and
    /// the item instances are shared among all the layouts built by the Get...Menu methods.
    /// </summary>
    internal class MenuService : IMenuService
    {
        /// <summary>
        /// Used by every navigating command. Each one calls Navigate&lt;T&gt;() with no parameters,
        /// so the target view model gets nothing from the menu.
        /// </summary>
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Read only by the call-center layout, where its Role decides whether users, documents and
        /// reports appear.
        /// </summary>
        private readonly IPermissionService _permissionService;
        /// <summary>
        /// Backing fields for the menu items. Each stays null until its property is first read,
        /// then holds one instance for the life of the service.
        /// </summary>
        private CoreMenuItem _mainCoreMenuItem;
        private CoreMenuItem _settingsCoreMenuItem;
        private CoreMenuItem _changeUserCoreMenuItem;
        private CoreMenuItem _logoutCoreMenuItem;
        private CoreMenuItem _referencesCoreMenuItem;
        private CoreMenuItem _departmentsCoreMenuItem;
        private CoreMenuItem _regionsCoreMenuItem;
        private CoreMenuItem _usersCoreMenuItem;
        private CoreMenuItem _workSchedulesCoreMenuItem;
        private CoreMenuItem _servicesCoreMenuItem;
        private CoreMenuItem _materialsCoreMenuItem;
        private CoreMenuItem _discountsCoreMenuItem;
        private CoreMenuItem _patientsCoreMenuItem;
        private CoreMenuItem _doctorsCoreMenuItem;
        private CoreMenuItem _clinicsCoreMenuItem;
        private CoreMenuItem _reportsCoreMenuItem;
        private CoreMenuItem _documentsCoreMenuItem;
        private CoreMenuItem _ordersReportCoreMenuItem;
        private CoreMenuItem _doctorsReportCoreMenuItem;
        private CoreMenuItem _servicesReportCoreMenuItem;
        private CoreMenuItem _financialDocumentsCoreMenuItem;
        private CoreMenuItem _patientsReportCoreMenuItem;
        private CoreMenuItem _discountTypesCoreMenuItem;
        private CoreMenuItem _frCoreMenuItem;
        private CoreMenuItem _frMoneyInCoreMenuItem;
        private CoreMenuItem _frXReportCoreMenuItem;
        private CoreMenuItem _frMoneyOutCoreMenuItem;
        private CoreMenuItem _frZReportCoreMenuItem;
        private CoreMenuItem _cancelReceiptMenuItem;
        private CoreMenuItem _cashboxReportMenuItem;
        private CoreMenuItem _debitCreditReportMenuItem;
        private CoreMenuItem _creditReportMenuItem;
        private CoreMenuItem _nurceReportMenuItem;


        /// <summary>
        /// Backing fields for the commands. Most are created the first time the matching menu item
        /// property is built, because building an item reads its command property.
        /// </summary>
        private MvxAsyncCommand _showSettingsCommand;
        private MvxAsyncCommand _changeUserCommand;
        private MvxAsyncCommand _logoutCommand;
        private MvxAsyncCommand _showDepartmentsListCommand;
        private MvxAsyncCommand _showRegionsListCommand;
        private MvxAsyncCommand _showUsersListCommand;
        private MvxAsyncCommand _showWorkSchedulesCommand;
        private MvxAsyncCommand _showServicesListCommand;
        private MvxAsyncCommand _showMaterialsListCommand;
        private MvxAsyncCommand _showDiscountsListCommand;
        private MvxAsyncCommand _showPatientsListCommand;
        private MvxAsyncCommand _showDoctorsListCommand;
        private MvxAsyncCommand _showClinicsListCommand;
        private MvxAsyncCommand _showOrdersReportCommand;
        private MvxAsyncCommand _showDoctorsReportCommand;
        private MvxAsyncCommand _showServicesReportCommand;
        private MvxAsyncCommand _showPatientsReportCommand;
        private MvxAsyncCommand _showPaymentsReportCommand;
        private MvxAsyncCommand _showTransactionsListCommand;
        private MvxAsyncCommand _frMoneyInCommand;
        private MvxAsyncCommand _frXReportCommand;
        private MvxAsyncCommand _frMoneyOutCommand;
        private MvxAsyncCommand _frZReportCommand;
        private MvxAsyncCommand _cancelReceiptCommand;
        private MvxAsyncCommand _showCashboxReportCommand;
        private MvxAsyncCommand _showDebitCreditReportCommand;
        private MvxAsyncCommand _showCreditReportCommand;
        private MvxAsyncCommand _showNurceReportCommand;
        private MvxAsyncCommand _showDiscountTypesReportCommand;

        /// <summary>
        /// Group header with no command. GetMainMenuItem attaches its children each time a layout
        /// is built.
        /// </summary>
        public CoreMenuItem MainCoreMenuItem => _mainCoreMenuItem ??
            (_mainCoreMenuItem = new CoreMenuItem
            {
                Title = "Menu"
            });
        /// <summary>
        /// Reading any item property that sets Command also reads the command property, so creating
        /// the item creates and caches its command too.
        /// </summary>
        public CoreMenuItem SettingsCoreMenuItem => _settingsCoreMenuItem ??
            (_settingsCoreMenuItem = new CoreMenuItem
            {
                Title = "Settings",
                Command = ShowSettingsCommand
            });
        /// <summary>
        /// The command for this item logs the user out through ILogOutService instead of
        /// navigating.
        /// </summary>
        public CoreMenuItem ChangeUserCoreMenuItem => _changeUserCoreMenuItem ??
            (_changeUserCoreMenuItem = new CoreMenuItem { Title = "ChangeUser", Command = ChangeUserCommand });
        /// <summary>
        /// Titled Exit, but its command closes the whole application rather than ending a session.
        /// </summary>
        public CoreMenuItem LogOutCoreMenuItem => _logoutCoreMenuItem ??
            (_logoutCoreMenuItem = new CoreMenuItem { Title = "Exit", Command = LogoutCommand });
        /// <summary>
        /// Group header without a command. Its children differ per layout, from six entries in the
        /// test room to ten for the administrator.
        /// </summary>
        public CoreMenuItem ReferencesCoreMenuItem => _referencesCoreMenuItem ??
            (_referencesCoreMenuItem = new CoreMenuItem { Title = "References" });
        public CoreMenuItem DepartmentsCoreMenuItem => _departmentsCoreMenuItem ??
            (_departmentsCoreMenuItem = new CoreMenuItem { Title = "Departments", Command = ShowDepartmentsListCommand });
        /// <summary>
        /// Regions is listed only in the administrator's references group.
        /// </summary>
        public CoreMenuItem RegionsCoreMenuItem => _regionsCoreMenuItem ??
            (_regionsCoreMenuItem = new CoreMenuItem { Title = "Regions", Command = ShowRegionsListCommand });
        /// <summary>
        /// Users is always in the director and administrator references groups, and in the
        /// call-center group only for roles other than CallCenterManager.
        /// </summary>
        public CoreMenuItem UsersCoreMenuItem => _usersCoreMenuItem ??
            (_usersCoreMenuItem = new CoreMenuItem { Title = "Users", Command = ShowUsersListCommand });
        public CoreMenuItem WorkSchedulesCoreMenuItem => _workSchedulesCoreMenuItem ??
            (_workSchedulesCoreMenuItem = new CoreMenuItem { Title = "WorkSchedules", Command = ShowWorkSchedulesCommand });
        public CoreMenuItem ServicesCoreMenuItem => _servicesCoreMenuItem ??
            (_servicesCoreMenuItem = new CoreMenuItem { Title = "Services", Command = ShowServicesListCommand });
        public CoreMenuItem MaterialsCoreMenuItem => _materialsCoreMenuItem ??
            (_materialsCoreMenuItem = new CoreMenuItem { Title = "Materials", Command = ShowMaterialsListCommand });
        public CoreMenuItem DiscountsCoreMenuItem => _discountsCoreMenuItem ??
            (_discountsCoreMenuItem = new CoreMenuItem { Title = "Discounts", Command = ShowDiscountsListCommand });
        public CoreMenuItem PatientsCoreMenuItem => _patientsCoreMenuItem ??
            (_patientsCoreMenuItem = new CoreMenuItem { Title = "Patients", Command = ShowPatientsListCommand });
        public CoreMenuItem DoctorsCoreMenuItem => _doctorsCoreMenuItem ??
            (_doctorsCoreMenuItem = new CoreMenuItem { Title = "Doctors", Command = ShowDoctorsListCommand });
        public CoreMenuItem ClinicsCoreMenuItem => _clinicsCoreMenuItem ??
            (_clinicsCoreMenuItem = new CoreMenuItem { Title = "Clinics", Command = ShowClinicsListCommand });
        /// <summary>
        /// Group header. Only the director, administrator and call-center layouts fill it with
        /// report entries.
        /// </summary>
        public CoreMenuItem ReportsCoreMenuItem => _reportsCoreMenuItem ??
            (_reportsCoreMenuItem = new CoreMenuItem { Title = "Reports" });
        /// <summary>
        /// Group header whose single child, FinancialDocumentsCoreMenuItem, is attached by
        /// GetTransactionListMenu or by the call-center layout.
        /// </summary>
        public CoreMenuItem DocumentsCoreMenuItem => _documentsCoreMenuItem ??
            (_documentsCoreMenuItem = new CoreMenuItem { Title = "Documents" });
        public CoreMenuItem OrdersReportCoreMenuItem => _ordersReportCoreMenuItem ??
            (_ordersReportCoreMenuItem =
                new CoreMenuItem { Title = "OrdersReport", Command = ShowOrdersReportCommand });
        public CoreMenuItem DoctorsReportCoreMenuItem => _doctorsReportCoreMenuItem ??
            (_doctorsReportCoreMenuItem =
                new CoreMenuItem { Title = "DoctorsReport", Command = ShowDoctorsReportCommand });
        public CoreMenuItem ServicesReportCoreMenuItem => _servicesReportCoreMenuItem ??
            (_servicesReportCoreMenuItem =
                new CoreMenuItem { Title = "ServicesReport", Command = ShowServicesReportCommand });
        /// <summary>
        /// The title and the command name differ: this entry opens the transactions list through
        /// ShowTransactionsListCommand.
        /// </summary>
        public CoreMenuItem FinancialDocumentsCoreMenuItem => _financialDocumentsCoreMenuItem ??
            (_financialDocumentsCoreMenuItem =
                new CoreMenuItem { Title = "FinancialDocuments", Command = ShowTransactionsListCommand });
        public CoreMenuItem PatientsReportCoreMenuItem => _patientsReportCoreMenuItem ??
            (_patientsReportCoreMenuItem =
                new CoreMenuItem { Title = "PatientsReportTitle", Command = ShowPatientsReportCommand });
        public CoreMenuItem DiscountTypesCoreMenuItem => _discountTypesCoreMenuItem ??
            (_discountTypesCoreMenuItem =
                new CoreMenuItem { Title = "DiscountTypes", Command = ShowDiscountTypesReportCommand });
        /// <summary>
        /// Group header for the Fr entries, used only by the test-room layout.
        /// </summary>
        public CoreMenuItem FrCoreMenuItem => _frCoreMenuItem ??
            (_frCoreMenuItem = new CoreMenuItem { Title = "FrMenu" });
        public CoreMenuItem FrMoneyInCoreMenuItem => _frMoneyInCoreMenuItem ??
            (_frMoneyInCoreMenuItem =
                new CoreMenuItem { Title = "FrMoneyInMenuItem", Command = FrMoneyInCommand });
        public CoreMenuItem FrXReportCoreMenuItem => _frXReportCoreMenuItem ??
            (_frXReportCoreMenuItem =
                new CoreMenuItem { Title = "FrXReportMenuItem", Command = FrXReportCommand });
        public CoreMenuItem FrMoneyOutCoreMenuItem => _frMoneyOutCoreMenuItem ??
            (_frMoneyOutCoreMenuItem =
                new CoreMenuItem { Title = "FrMoneyOutMenuItem", Command = FrMoneyOutCommand });
        public CoreMenuItem FrZReportCoreMenuItem => _frZReportCoreMenuItem ??
            (_frZReportCoreMenuItem =
                new CoreMenuItem { Title = "FrZReportMenuItem", Command = FrZReportCommand });
        public CoreMenuItem CancelReceiptMenuItem => _cancelReceiptMenuItem ??
            (_cancelReceiptMenuItem =
                new CoreMenuItem { Title = "CancelReceiptMenuItem", Command = CancelReceiptCommand });
        public CoreMenuItem CashboxReportMenuItem => _cashboxReportMenuItem ??
            (_cashboxReportMenuItem =
                new CoreMenuItem { Title = "CashboxReportString", Command = ShowCashboxReportCommand });
        public CoreMenuItem DebitCreditReportMenuItem => _debitCreditReportMenuItem ??
            (_debitCreditReportMenuItem =
                new CoreMenuItem { Title = "DebitCreditReport", Command = ShowDebitCreditReportCommand });
        public CoreMenuItem CreditReportMenuItem => _creditReportMenuItem ??
            (_creditReportMenuItem =
                new CoreMenuItem { Title = "CreditReport", Command = ShowCreditReportCommand });
        public CoreMenuItem NurceReportMenuItem => _nurceReportMenuItem ??
            (_nurceReportMenuItem =
                new CoreMenuItem { Title = "NurceReportString", Command = ShowNurceReportCommand });

        /// <summary>
        /// Only navigation and permissions are injected. The other services are resolved from the
        /// Mvx container when a command runs, so they only need to be registered by the time a menu
        /// entry is used.
        /// </summary>
        public MenuService(IMvxNavigationService navigationService, IPermissionService permissionService)
        {
            _navigationService = navigationService;
            _permissionService = permissionService;
        }

        /// <summary>
        /// Public entry point. It returns the List built by GetMenu, typed as IEnumerable, and that
        /// list holds the cached item instances themselves.
        /// </summary>
        public IEnumerable<CoreMenuItem> GetMenuForViewModel(IMvxViewModel viewModel)
        {
            return GetMenu(viewModel);
        }

        /// <summary>
        /// Dispatches on the runtime type with is-checks and takes the first match in the order
        /// login, administrator, call-center dashboard, director, test room. A type derived from
        /// one of these also matches. Any other type, and null, falls through to a new empty list.
        /// </summary>
        private List<CoreMenuItem> GetMenu(IMvxViewModel viewModel)
        {
            if (viewModel is LoginViewModel)
                return GetLoginMenu();
            if (viewModel is AdministratorViewModel)
                return GetAdministratorMenu();
            if (viewModel is CallCenterDashboardViewModel)
                return GetCallCenterDashboardMenu();
            if (viewModel is DirectorViewModel)
                return GetDirectorMenu();
            if (viewModel is TestRoomViewModel)
               return GetTestRoomMenu();

            //by default
            return new List<CoreMenuItem>();
        }

        /// <summary>
        /// Replaces the shared documents item's children with a fresh one-entry list and returns
        /// that same instance. As a result, the director, administrator and call-center menus all
        /// hold one shared documents object.
        /// </summary>
        private CoreMenuItem GetTransactionListMenu()
        {
            var documents = DocumentsCoreMenuItem;
            documents.SubItems = new List<CoreMenuItem>
            {
                FinancialDocumentsCoreMenuItem
            };

            return documents;
        }

        /// <summary>
        /// Test-room layout: main, a reduced references group without departments, regions, users
        /// or work schedules, and the Fr group. It has no documents or reports group.
        /// </summary>
        private List<CoreMenuItem> GetTestRoomMenu()
        {
            var main = GetMainMenuItem();
            var references = ReferencesCoreMenuItem;
            references.SubItems = new List<CoreMenuItem>
            {
                ServicesCoreMenuItem,
                MaterialsCoreMenuItem,
                DiscountsCoreMenuItem,
                PatientsCoreMenuItem,
                DoctorsCoreMenuItem,
                ClinicsCoreMenuItem
            };

            // Only this method assigns children to the Fr group, so it stays childless until a
            // test-room menu has been built. Its five entries are money in, X report, money out, Z
            // report and cancel receipt.
            var fr = FrCoreMenuItem;
            fr.SubItems = new List<CoreMenuItem>
            {
                FrMoneyInCoreMenuItem,
                FrXReportCoreMenuItem,
                FrMoneyOutCoreMenuItem,
                FrZReportCoreMenuItem,
                CancelReceiptMenuItem
            };

            return new List<CoreMenuItem> { main, references, fr };
        }

        /// <summary>
        /// Director layout. It has the same structure as the administrator menu (main, references,
        /// documents, reports), but the references group lacks the regions entry.
        /// </summary>
        private List<CoreMenuItem> GetDirectorMenu()
        {
            var main = GetMainMenuItem();
            var references = ReferencesCoreMenuItem;
            references.SubItems = new List<CoreMenuItem>
            {
                DepartmentsCoreMenuItem,
                UsersCoreMenuItem,
                WorkSchedulesCoreMenuItem,
                ServicesCoreMenuItem,
                MaterialsCoreMenuItem,
                DiscountsCoreMenuItem,
                PatientsCoreMenuItem,
                DoctorsCoreMenuItem,
                ClinicsCoreMenuItem
            };
            var reports = ReportsCoreMenuItem;
            reports.SubItems = new List<CoreMenuItem>
            {
                OrdersReportCoreMenuItem,
                DoctorsReportCoreMenuItem,
                CashboxReportMenuItem,
                DebitCreditReportMenuItem,
                CreditReportMenuItem,
                NurceReportMenuItem,
                ServicesReportCoreMenuItem,
                PatientsReportCoreMenuItem,
                DiscountTypesCoreMenuItem
            };

            // GetTransactionListMenu runs while this list is built, which places documents between
            // references and reports.
            return new List<CoreMenuItem>
            {
                main,
                references,
                GetTransactionListMenu(),
                reports
            };
        }

        /// <summary>
        /// Call-center layout whose content depends on the role at call time. The role is read
        /// three separate times: once for the users entry, and once each for reports and documents.
        /// </summary>
        private List<CoreMenuItem> GetCallCenterDashboardMenu()
        {
            var main = GetMainMenuItem();
            var references = ReferencesCoreMenuItem;
            var refeSubitems = new List<CoreMenuItem>
            {
                WorkSchedulesCoreMenuItem,
                ServicesCoreMenuItem,
                MaterialsCoreMenuItem,
                DiscountsCoreMenuItem,
                PatientsCoreMenuItem,
                DoctorsCoreMenuItem,
                ClinicsCoreMenuItem
            };
            // Every role other than CallCenterManager gets Users as the first references entry,
            // which makes eight entries instead of seven.
            if (_permissionService.Role != RoleEnum.CallCenterManager)
            {
                refeSubitems.Insert(0, UsersCoreMenuItem);
            }

            references.SubItems = refeSubitems;
            // For roles other than CallCenterManager, GetTransactionListMenu below sets these
            // children again. For CallCenterManager they are set even though the documents group
            // is not returned.
            var documents = DocumentsCoreMenuItem;
            documents.SubItems = new List<CoreMenuItem>
            {
                FinancialDocumentsCoreMenuItem
            };
            var reports = ReportsCoreMenuItem;
            // The same report entries as the director list minus DiscountTypesCoreMenuItem, eight
            // in all.
            reports.SubItems = new List<CoreMenuItem>
            {
                OrdersReportCoreMenuItem,
                DoctorsReportCoreMenuItem,
                CashboxReportMenuItem,
                DebitCreditReportMenuItem,
                CreditReportMenuItem,
                NurceReportMenuItem,
                ServicesReportCoreMenuItem,
                PatientsReportCoreMenuItem
            };

            // Starts with main and references only. A CallCenterManager gets exactly these two
            // groups.
            var menu = new List<CoreMenuItem> { main, references };

            // Reports is appended first and documents is then inserted at index 2. For other roles
            // this yields main, references, documents, reports, the same order the director and
            // administrator layouts use.
            if (_permissionService.Role != RoleEnum.CallCenterManager)
                menu.Add(reports);

            // Insert(2, ...) needs the list to hold at least two items, which main and references
            // provide.
            if (_permissionService.Role != RoleEnum.CallCenterManager)
                menu.Insert(2, GetTransactionListMenu());

            return menu;
        }

        /// <summary>
        /// Administrator layout. It has the widest references group, ten entries including regions,
        /// which only this layout shows, plus documents and the nine-entry reports group.
        /// </summary>
        private List<CoreMenuItem> GetAdministratorMenu()
        {
            var main = GetMainMenuItem();
            var references = ReferencesCoreMenuItem;
            references.SubItems = new List<CoreMenuItem>
            {
                DepartmentsCoreMenuItem,
                RegionsCoreMenuItem,
                UsersCoreMenuItem,
                WorkSchedulesCoreMenuItem,
                ServicesCoreMenuItem,
                MaterialsCoreMenuItem,
                DiscountsCoreMenuItem,
                PatientsCoreMenuItem,
                DoctorsCoreMenuItem,
                ClinicsCoreMenuItem
            };
            var reports = ReportsCoreMenuItem;
            reports.SubItems = new List<CoreMenuItem>
            {
                OrdersReportCoreMenuItem,
                DoctorsReportCoreMenuItem,
                CashboxReportMenuItem,
                DebitCreditReportMenuItem,
                CreditReportMenuItem,
                NurceReportMenuItem,
                ServicesReportCoreMenuItem,
                PatientsReportCoreMenuItem,
                DiscountTypesCoreMenuItem
            };

            return new List<CoreMenuItem>
            {
                main,
                references,
                GetTransactionListMenu(),
                reports
            };
        }

        /// <summary>
        /// The login screen gets a single top-level Settings entry with no Main group, so
        /// change-user and exit are not offered there.
        /// </summary>
        private List<CoreMenuItem> GetLoginMenu()
        {
            return new List<CoreMenuItem>
            {
                SettingsCoreMenuItem
            };
        }

        /// <summary>
        /// Every layout except login starts with this group. Each call resets the shared main
        /// item's children to settings, change user and exit.
        /// </summary>
        private CoreMenuItem GetMainMenuItem()
        {
            var mainMenuItem = MainCoreMenuItem;
            mainMenuItem.SubItems = new List<CoreMenuItem>
            {
                SettingsCoreMenuItem,
                ChangeUserCoreMenuItem,
                LogOutCoreMenuItem
            };

            return mainMenuItem;
        }

        #region Commands

        /// <summary>
        /// Each command property creates its MvxAsyncCommand on first read and returns the cached
        /// instance afterwards.
        /// </summary>
        public IMvxAsyncCommand ShowSettingsCommand
        {
            get
            {
                return _showSettingsCommand ?? (_showSettingsCommand = new MvxAsyncCommand(async () =>
                {
                    // Settings can be reached from the login menu and from the Main group of every
                    // other layout.
                    await _navigationService.Navigate<SettingsViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ChangeUserCommand
        {
            get
            {
                // Calls LogOut on the resolved ILogOutService. The lambda has no await, so the
                // command finishes as soon as LogOut returns.
                return _changeUserCommand ?? (_changeUserCommand = new MvxAsyncCommand(async () =>
                {
                    Mvx.Resolve<ILogOutService>().LogOut();
                }));
            }
        }

        public IMvxAsyncCommand LogoutCommand
        {
            get
            {
                // Resolves IPlatformService when the command runs and asks it to close the
                // application.
                return _logoutCommand ?? (_logoutCommand = new MvxAsyncCommand(async () =>
                {
                    Mvx.Resolve<IPlatformService>().CloseApplication();
                }));
            }
        }

        public IMvxAsyncCommand ShowDepartmentsListCommand
        {
            get
            {
                return _showDepartmentsListCommand ?? (_showDepartmentsListCommand =
                    new MvxAsyncCommand(async () =>
                    {
                        await _navigationService.Navigate<DepartmentsListViewModel>();
                    }));
            }
        }

        public IMvxAsyncCommand ShowRegionsListCommand
        {
            get
            {
                return _showRegionsListCommand ?? (_showRegionsListCommand =
                    new MvxAsyncCommand(async () =>
                    {
                        await _navigationService.Navigate<RegionsListViewModel>();
                    }));
            }
        }

        public IMvxAsyncCommand ShowUsersListCommand
        {
            get
            {
                return _showUsersListCommand ?? (_showUsersListCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<UsersListViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowWorkSchedulesCommand
        {
            get
            {
                return _showWorkSchedulesCommand ?? (_showWorkSchedulesCommand =
                    new MvxAsyncCommand(async () =>
                    {
                        await _navigationService.Navigate<WorkShedulerViewModel>();
                    }));
            }
        }

        public IMvxAsyncCommand ShowServicesListCommand
        {
            get
            {
                return _showServicesListCommand ?? (_showServicesListCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<ServicesListViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowMaterialsListCommand
        {
            get
            {
                return _showMaterialsListCommand ?? (_showMaterialsListCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<MaterialsListViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowDiscountsListCommand
        {
            get
            {
                return _showDiscountsListCommand ?? (_showDiscountsListCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<DiscountsListViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowPatientsListCommand
        {
            get
            {
                return _showPatientsListCommand ?? (_showPatientsListCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<PatientsListViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowDoctorsListCommand
        {
            get
            {
                return _showDoctorsListCommand ?? (_showDoctorsListCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<DoctorsListViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowClinicsListCommand
        {
            get
            {
                return _showClinicsListCommand ?? (_showClinicsListCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<ClinicsListViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowOrdersReportCommand
        {
            get
            {
                // Like the other report commands, this navigates to a ...SettingsViewModel type
                // and passes nothing to it.
                return _showOrdersReportCommand ?? (_showOrdersReportCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<OrderReportSettingsViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowDoctorsReportCommand
        {
            get
            {
                return _showDoctorsReportCommand ?? (_showDoctorsReportCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<DoctorReportSettingsViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowServicesReportCommand
        {
            get
            {
                return _showServicesReportCommand ?? (_showServicesReportCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<ServicesReportSettingsViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowPatientsReportCommand
        {
            get
            {
                return _showPatientsReportCommand ?? (_showPatientsReportCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<PatientsReportSettingsViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowPaymentsReportCommand
        {
            get
            {
                return _showPaymentsReportCommand ?? (_showPaymentsReportCommand = new MvxAsyncCommand(async () =>
                {
                }));
            }
        }

        public IMvxAsyncCommand ShowTransactionsListCommand
        {
            get
            {
                // Backs FinancialDocumentsCoreMenuItem in the documents group.
                return _showTransactionsListCommand ?? (_showTransactionsListCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<TransactionsListViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand FrMoneyInCommand
        {
            get
            {
                // Money in and money out open their own view models. The X report, Z report and
                // cancel receipt commands call the Fr service directly from here.
                return _frMoneyInCommand ?? (_frMoneyInCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<MoneyInViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand FrXReportCommand
        {
            get
            {
                return _frXReportCommand ?? (_frXReportCommand = new MvxAsyncCommand(async () =>
                {
                    // ExecuteXReport is called synchronously inside the command. Only a failed
                    // result produces feedback; a success is silent.
                    var xReportResult = Mvx.Resolve<IUnisystemFrService>().ExecuteXReport();
                    if (!xReportResult.OperationSucceed)
                    {
                        // The alert text is looked up from the result code plus the suffix FR
                        // ERROR, so a code of 12 requests the text for "12 FR ERROR". When Result
                        // is null, ?. yields an empty string and the lookup uses " FR ERROR".
                        await Mvx.Resolve<IUserInteractionService>().AlertAsync(
                            Translator.GetText($"{xReportResult.Result?.ResultCode} FR ERROR"), null, "OK");
                    }
                }));
            }
        }

        public IMvxAsyncCommand FrMoneyOutCommand
        {
            get
            {
                return _frMoneyOutCommand ?? (_frMoneyOutCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<MoneyOutViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand FrZReportCommand
        {
            get
            {
                return _frZReportCommand ?? (_frZReportCommand = new MvxAsyncCommand(async () =>
                {
                    // Shows the same failure alert as the X report, but execution continues after
                    // the alert either way.
                    var zReportResult = Mvx.Resolve<IUnisystemFrService>().ExecuteZReport();
                    if (!zReportResult.OperationSucceed)
                    {
                        await Mvx.Resolve<IUserInteractionService>().AlertAsync(
                            Translator.GetText($"{zReportResult.Result?.ResultCode} FR ERROR"), null, "OK");
                    }
                    // Takes the first department of the current profile. A null DepartmentIds
                    // gives null through ?., and an empty list gives the element type's default.
                    var departmentId = Mvx.Resolve<IProfileService>().Profile.DepartmentIds?.FirstOrDefault();
                    // Awaited after any alert task has completed, so the duty is closed whether or
                    // not the Z report succeeded.
                    await Mvx.Resolve<IDutyOperationService>().CloseDuty(departmentId);


                }));
            }
        }

        public IMvxAsyncCommand CancelReceiptCommand
        {
            get
            {
                // Calls CancelReceiptOnFr and shows no alert here, whatever the outcome.
                return _cancelReceiptCommand ?? (_cancelReceiptCommand = new MvxAsyncCommand(async () =>
                {
                    Mvx.Resolve<IUnisystemFrService>().CancelReceiptOnFr();
                }));
            }
        }

        /// <summary>
        /// This property, and the debit-credit and credit report commands, are typed as the
        /// concrete MvxAsyncCommand. The other commands expose IMvxAsyncCommand, and both kinds are
        /// assigned to CoreMenuItem.Command.
        /// </summary>
        public MvxAsyncCommand ShowCashboxReportCommand
        {
            get
            {
                return _showCashboxReportCommand ?? (_showCashboxReportCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<CashboxAmountReportSettingsViewModel>();
                }));
            }
        }

        public MvxAsyncCommand ShowDebitCreditReportCommand
        {
            get
            {
                return _showDebitCreditReportCommand ?? (_showDebitCreditReportCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<DebitCreditReportSettingsViewModel>();
                }));
            }
        }

        public MvxAsyncCommand ShowCreditReportCommand
        {
            get
            {
                return _showCreditReportCommand ?? (_showCreditReportCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<CreditReportSettingsViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowNurceReportCommand
        {
            get
            {
                // Backs NurceReportMenuItem. The navigation target is
                // OrderReportByResponsibleSettingsViewModel.
                return _showNurceReportCommand ?? (_showNurceReportCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<OrderReportByResponsibleSettingsViewModel>();
                }));
            }
        }

        public IMvxAsyncCommand ShowDiscountTypesReportCommand
        {
            get
            {
                // Backs DiscountTypesCoreMenuItem, which appears only in the director and
                // administrator report groups.
                return _showDiscountTypesReportCommand ?? (_showDiscountTypesReportCommand = new MvxAsyncCommand(async () =>
                {
                    await _navigationService.Navigate<DiscountTypesReportSettingsViewModel>();
                }));
            }
        }

        #endregion Commands
    }
}
