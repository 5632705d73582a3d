/*
 * Drives the app's reference screens end to end: each test logs in, opens a list from the cabinet
 * menu and acts through text commands run by `AppRun.Type`. Checks then read three places: the
 * server store rows, the cache services resolved from `Mvx`, and the list's `ItemsSource`. Editors
 * that wait for a child screen's result are started without awaiting, so the child screen can be
 * driven before the task is awaited. Each test also triggers its editor's checks one by one and
 * matches the alerts in the order shown. `Said` clears the alert log after each match, and cache
 * reads that race the server's pushes are polled with `Eventually`.
 */
using MvvmCross.Platform;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Network.WS.Enums;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Clinics.Services.Abstractions;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Doctors.Services.Abstractions;
using welbeTra.Core.Units.Materials.Services.Abstractions;
using welbeTra.Core.Units.Menu.Models;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using welbeTra.Core.Units.Services.Services.Abstractions;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Core.ViewModels.Lists;
using welbeTra.Core.ViewModels.Map;
using welbeTra.Core.ViewModels.Units;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// Jobs C1–C19: each reference list reached from the menu, its editor creating a record and then editing
    /// it, with the result seen on the server stand-in, in the SQLite cache and in the list; each check an
    /// editor makes shows its message on a bad field.
    /// </summary>
    public class ReferenceJobsTests
    {
        [Fact]
        public async Task C1_C2_a_patient_with_relatives_and_a_pasted_phone_is_created_then_edited_from_the_list()
        {
            // Every test begins from a fresh logged-in run owned by this `await using` scope, so
            // nothing saved here reaches another test.
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            var list = await Open<PatientsListViewModel>(run, "Patients");
            // Two patients exist at start; the search below must narrow them to exactly pat-2.
            Assert.Equal(2, list.ItemsSource.Count);
            await run.Type("set SearchText Olena", "run SearchCommand");
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 1 && list.ItemsSource[0].Id == "pat-2"));

            // The search text is still set when the editor opens, and the assertion below shows
            // its two words prefilled as last name and name, with the second word capitalised.
            await run.Type("set SearchText Shevchuk olha", "run AddNewPatientCommand");
            var patient = Assert.IsType<PatientViewModel>(run.Current);
            Assert.Equal(("Shevchuk", "Olha"), (patient.LastName, patient.Name));
            // Each SaveCommand here fails on one field, is fixed, and the next save fails on the
            // next check, so the checks run in this order: last name, name, gender, missing
            // birthday, future birthday, email. The gender is picked before the birthday-missing
            // save, which shows the birthday is checked after gender.
            await run.Type("set LastName null", "run SaveCommand", "set LastName Shevchuk", "set Name null", "run SaveCommand", "set Name Olha",
                "run SaveCommand", "pick CurrentGender Genders 1", "run SaveCommand", "set SelectedDate 2100-01-01", "run SaveCommand",
                "set SelectedDate 1990-05-06", "set Email olha@", "run SaveCommand", "set Email olha@ukr.net");
            // Six failed saves give six alerts, matched in the same order as the saves at the
            // lines above.
            Said(run, "EmptyLastNameErrorText", "EmptyNameErrorText", "ChooseGenderErrorText", "SelectBirthdayDateErrorText",
                "InvalidBirthdayDateErrorText", "Patient.InvalidEmail.Error");

            // Relatives come from the cache's autocomplete; the same one twice is refused.
            await run.Type("run AddRelationshipCommand", "set AutocompleteText Petrenko Iv");
            // The autocomplete is filled in the background from the typed text, so the count is
            // polled rather than read at once.
            Assert.True(await AppRun.Until(() => patient.PatientsAutocomplete?.Count == 1));
            await run.Type("pick SelectedPatient PatientsAutocomplete 0", "pick SelectedRelationships PatientRelationships 4", "run AddRelationshipCommand",
                "run AddRelationshipCommand", "set AutocompleteText Petrenko Ol");
            Assert.True(await AppRun.Until(() => patient.PatientsAutocomplete?.SingleOrDefault()?.Id == "pat-2"));
            await run.Type("pick SelectedPatient PatientsAutocomplete 0", "pick SelectedRelationships PatientRelationships 1", "run AddRelationshipCommand");
            Said(run, "ChooseRelationshipsErrorText", "PatientIsAlreadyAddedErrorText");
            run.Launcher.Platform.Clipboard = "+38 (050) 123-45-67";
            await run.Type("run InsertCommand", "run SaveCommand");
            // A successful save closes the editor and returns to the same list instance, which is
            // why `list` stays valid for later checks.
            Assert.Same(list, run.Current);

            // `Single` also proves the editor created exactly one row for this last name.
            var saved = run.Server.Store.Where("patients", p => (string)p["last_name"] == "Shevchuk").Single();
            var id = (string)saved["id"];
            Assert.Equal("380501234567", (string)saved["phone"]);
            // Relationship ids are sorted before comparing, so the order in which relatives were
            // added doesn't matter.
            Assert.Equal(new[] { "pat-1", "pat-2" }, saved["relationships"].Select(r => (string)r["patient_id"]).OrderBy(x => x));
            var cache = Mvx.Resolve<IPatientCacheService>();
            // The patient row itself is read without polling, so the save writes it to the cache
            // before returning.
            Assert.Equal("olha@ukr.net", (await cache.GetPatient(id)).Email);
            // The server's update_patient push rewrites the same rows meanwhile.
            Assert.True(await Eventually(async () => (await cache.GetPatientRelationships(id)).Count == 2));
            // The new patient is in the list without a manual refresh.
            Assert.Contains(list.ItemsSource, p => p.Id == id);

            // Edit: one relative removed, a comment added; closing asks and saves.
            await PushSettled();
            // Choosing the row opens its editor, as a tap on the list would.
            await list.SelectionChangedCommand.ExecuteAsync(list.ItemsSource.Single(p => p.Id == id));
            patient = Assert.IsType<PatientViewModel>(run.Current);
            // Both relatives saved earlier are loaded back into the editor.
            Assert.Equal(2, patient.RelatedPatients.Count);
            // CloseCommand with unsaved changes asks a question; the queued "y" answers it so the
            // editor saves before closing.
            run.Answers.Enqueue("y");
            // The row index is looked up rather than fixed because the order of `RelatedPatients`
            // is not asserted anywhere.
            await run.Type($"row RelatedPatients {patient.RelatedPatients.IndexOf(patient.RelatedPatients.Single(r => r.Id == "pat-1"))} RemovePatientCommand",
                "set Comment call after 5", "run CloseCommand");
            // Closing saves in the background, so the test waits for the list to be current before
            // reading the server.
            Assert.True(await AppRun.Until(() => run.Current == list));
            // Only pat-2's link remains on the server after the removal.
            Assert.Equal("pat-2", (string)run.Server.Store.Get("patients", id)["relationships"].Single()["patient_id"]);
            Assert.True(await Eventually(async () => (await cache.GetPatientRelationships(id)).SingleOrDefault()?.Id == "pat-2"));
            // The list row reflects the new comment, so the list is updated after a save that goes
            // through CloseCommand too.
            Assert.Equal("call after 5", list.ItemsSource.Single(p => p.Id == id).Comment);
        }

        /// <summary>
        /// The doctor editor runs its checks, finds a clinic by autocomplete and builds a second
        /// clinic in a nested editor. The saved doctor is then edited, a doctor without clinics is
        /// added, and a resync must keep every doctor's clinic links.
        /// </summary>
        [Fact]
        public async Task C3_C4_C6_a_doctor_is_created_with_a_found_clinic_and_one_made_on_the_spot_then_edited()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            var cabinet = (BaseCabinetViewModel)run.Current;
            var list = await Open<DoctorsListViewModel>(run, "Doctors");
            Assert.Equal(2, list.ItemsSource.Count);
            // Both doctors present at start are active.
            Assert.All(list.ItemsSource, d => Assert.True(d.IsActive));
            await run.Type("pick SelectedRegion Regions 0");
            // Cities load after the region is picked, so `Cities` is null until then and is polled
            // before an index is taken.
            Assert.True(await AppRun.Until(() => list.Cities != null));
            await run.Type($"pick SelectedCity Cities {list.Cities.IndexOf(list.Cities.Single(c => c.Id == "city-brovary"))}");
            // Filtering by city-brovary leaves doc-2 alone, so the list filters by city as well as
            // by region.
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 1 && list.ItemsSource[0].Id == "doc-2"));

            await run.Type("set SearchText Koval", "run AddNewDoctorCommand");
            var doctor = Assert.IsType<DoctorViewModel>(run.Current);
            // The birthday here is in the future, yet the first save reports the missing region,
            // so the region is checked before the birthday.
            await run.Type("set Name Ivan", "set SelectedDate 2100-01-01", "run SaveCommand", "pick SelectedRegion Regions 0");
            Assert.True(await AppRun.Until(() => doctor.Cities != null));
            // This save fails on the city, the next one on the future birthday; after the valid
            // birthday, the first AddClinicCommand fails because no clinic is chosen yet.
            await run.Type("run SaveCommand", $"pick SelectedCity Cities {doctor.Cities.IndexOf(doctor.Cities.Single(c => c.Id == "city-brovary"))}", "run SaveCommand",
                "set SelectedDate 1970-02-03", "run AddClinicCommand", "set AutocompleteText Brovary");
            Assert.True(await AppRun.Until(() => doctor.ClinicsAutocomplete?.Count == 1));
            // The second add of the same clinic gives the last alert of the Said below.
            await run.Type("pick SelectedClinic ClinicsAutocomplete 0", "run AddClinicCommand", "run AddClinicCommand");
            // Five alerts, in the order of the failing saves and adds above.
            Said(run, "RegionNotSelectedText", "CityNotSelectedText", "InvalidBirthdayDateErrorText", "ChooseClinicErrorText", "CurrentClinicIsAlreadyAddedErrorText");

            // A clinic made from the doctor comes back selected, ready to link.
            var making = doctor.AddNewClinicCommand.ExecuteAsync();
            var clinic = await Shown<ClinicViewModel>(run);
            run.Launcher.Platform.Clipboard = "044 222 00 09";
            // Saves against the new clinic: empty name, then missing region, are each refused
            // before the region is picked.
            await run.Type("run SaveCommand", "set Name Podil clinic", "run SaveCommand", "pick SelectedRegion Regions 0");
            Assert.True(await AppRun.Until(() => clinic.Cities != null));
            // The missing city is refused; the last save succeeds, closes the clinic editor and
            // ends `making`.
            await run.Type("run SaveCommand", "pick SelectedCity Cities 0", "run InsertCommand", "run SaveCommand");
            // Only after the nested save does the doctor's command finish, so the checks that
            // follow see its result.
            await making;
            Said(run, "EmptyNameErrorText", "RegionNotSelectedText", "CityNotSelectedText");
            // The made clinic comes back as the doctor's selected clinic but isn't linked until
            // AddClinicCommand runs below.
            Assert.Equal("Podil clinic", doctor.SelectedClinic.Name);
            run.Launcher.Platform.Clipboard = "050 765 43 21";
            // The phone pasted here goes to the doctor, because the clinic editor already closed.
            await run.Type("run AddClinicCommand", "run InsertCommand", "run SaveCommand");
            Assert.Same(list, run.Current);

            var newClinic = run.Server.Store.Where("clinics", c => (string)c["name"] == "Podil clinic").Single();
            Assert.Equal("0442220009", (string)newClinic["phone"]);
            var saved = run.Server.Store.Where("doctors", d => (string)d["last_name"] == "Koval").Single();
            var id = (string)saved["id"];
            Assert.Equal(("0507654321", "city-brovary"), ((string)saved["phone"], (string)saved["city_id"]));
            // The doctor links both the found clinic (clinic-2) and the clinic made inline; ids
            // are sorted so link order doesn't matter.
            Assert.Equal(new[] { "clinic-2", (string)newClinic["id"] }.OrderBy(x => x), saved["clinic_ids"].Select(c => (string)c).OrderBy(x => x));
            var clinics = Mvx.Resolve<IClinicCacheService>();
            // Doctor-to-clinic links in the cache are rewritten by a push after the save, so they
            // are polled.
            Assert.True(await Eventually(async () => (await clinics.GetClinicsForDoctor(id)).Count == 2));
            Assert.Contains(list.ItemsSource, d => d.Id == id);

            // Edit: one clinic unlinked, the other renamed through its own editor.
            await PushSettled();
            await list.SelectionChangedCommand.ExecuteAsync(list.ItemsSource.Single(d => d.Id == id));
            doctor = Assert.IsType<DoctorViewModel>(run.Current);
            // The editor reloads the saved city as its selection.
            Assert.Equal("city-brovary", doctor.SelectedCity.Id);
            var index = doctor.DoctorClinics.IndexOf(doctor.DoctorClinics.Single(c => c.Id == "clinic-2"));
            await run.Type($"row DoctorClinics {index} RemoveClinicCommand");
            // After removing clinic-2 only the made clinic is left; its own edit command is
            // started unawaited because it waits for the clinic editor.
            var editing = doctor.DoctorClinics.Single().EditClinicCommand.ExecuteAsync();
            await Shown<ClinicViewModel>(run);
            await run.Type("set Name Podil family clinic", "run SaveCommand");
            await editing;
            // The rename shows in the doctor's clinic row as soon as the nested editor returns,
            // before the doctor is saved.
            Assert.Equal("Podil family clinic", doctor.DoctorClinics.Single().Name);
            await run.Type("run SaveCommand");
            Assert.Same(list, run.Current);
            // One link is left on the server, and it points to the made clinic.
            Assert.Equal((string)newClinic["id"], (string)run.Server.Store.Get("doctors", id)["clinic_ids"].Single());
            // The rename went to the clinics row itself, not only to the doctor's copy.
            Assert.Equal("Podil family clinic", (string)run.Server.Store.Get("clinics", (string)newClinic["id"])["name"]);
            Assert.True(await Eventually(async () => (await clinics.GetClinicsForDoctor(id)).SingleOrDefault()?.Name == "Podil family clinic"));

            // A doctor without clinics doesn't stop the next sync, and the others keep their clinics.
            await run.Type("set SearchText Bondar", "run AddNewDoctorCommand", "set Name Petro", "pick SelectedRegion Regions 0");
            // `run.Current` is cast because the `doctor` variable still refers to the earlier
            // editor.
            Assert.True(await AppRun.Until(() => ((DoctorViewModel)run.Current).Cities != null));
            await run.Type("pick SelectedCity Cities 0", "run SaveCommand");
            Assert.Same(list, run.Current);
            // A full reconnect sync runs with a clinicless doctor present; the checks below show
            // it completed without alerts and without losing other links.
            await Resync(run, cabinet);
            // doc-1 starts with clinic-1 and still has exactly that one after the sync.
            Assert.Equal("clinic-1", (await clinics.GetClinicsForDoctor("doc-1")).Single().Id);
            Assert.Single(await clinics.GetClinicsForDoctor(id));
            Assert.Empty(run.Alerts);
        }

        /// <summary>
        /// Creates a clinic from its own list after the search and clear-search paths, then renames
        /// it and checks the server row, the cache and the list row.
        /// </summary>
        [Fact]
        public async Task C5_C6_a_clinic_is_created_from_the_clinics_list_then_edited()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            var list = await Open<ClinicsListViewModel>(run, "Clinics");
            // Two clinics at start; searching "Brovary" must leave only clinic-2.
            Assert.Equal(2, list.ItemsSource.Count);
            await run.Type("set SearchText Brovary", "run SearchCommand");
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 1 && list.ItemsSource[0].Id == "clinic-2"));
            await run.Type("run ClearSearchCommand");
            // ClearSearchCommand brings the full list of two back.
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 2));

            // The first save is refused for the empty name; the save after naming is refused for
            // the missing region, before the region is picked.
            await run.Type("run AddNewClinicCommand", "run SaveCommand", "set Name Brovary lab clinic", "run SaveCommand", "pick SelectedRegion Regions 0");
            var clinic = Assert.IsType<ClinicViewModel>(run.Current);
            Assert.True(await AppRun.Until(() => clinic.Cities != null));
            run.Launcher.Platform.Clipboard = "(044) 555-01-02";
            // The next save is refused for the missing city; after city, address and the pasted
            // phone, the last save succeeds.
            await run.Type("run SaveCommand", $"pick SelectedCity Cities {clinic.Cities.IndexOf(clinic.Cities.Single(c => c.Id == "city-brovary"))}",
                "set Address Brovary, Nezalezhnosti 3", "run InsertCommand", "run SaveCommand");
            Said(run, "EmptyNameErrorText", "RegionNotSelectedText", "CityNotSelectedText");
            Assert.Same(list, run.Current);
            var id = (string)run.Server.Store.Where("clinics", c => (string)c["name"] == "Brovary lab clinic").Single()["id"];
            // The pasted phone is stored as digits only, and the city chosen by id is stored on
            // the server row.
            Assert.Equal(("0445550102", "city-brovary"), ((string)run.Server.Store.Get("clinics", id)["phone"], (string)run.Server.Store.Get("clinics", id)["city_id"]));
            // The address is read back through the cache by the new id.
            Assert.Equal("Brovary, Nezalezhnosti 3", (await Mvx.Resolve<IClinicCacheService>().GetClinic(id)).Address);
            Assert.Contains(list.ItemsSource, c => c.Id == id);

            await list.SelectionChangedCommand.ExecuteAsync(list.ItemsSource.Single(c => c.Id == id));
            clinic = Assert.IsType<ClinicViewModel>(run.Current);
            // On reopening, the editor selects the saved city again.
            Assert.Equal("city-brovary", clinic.SelectedCity.Id);
            await run.Type("set Name Brovary lab clinic 2", "run SaveCommand");
            Assert.Same(list, run.Current);
            Assert.Equal("Brovary lab clinic 2", (string)run.Server.Store.Get("clinics", id)["name"]);
            Assert.Equal("Brovary lab clinic 2", (await Mvx.Resolve<IClinicCacheService>().GetClinic(id)).Name);
            // The list row is renamed in place, with no reload between save and check.
            Assert.Equal("Brovary lab clinic 2", list.ItemsSource.Single(c => c.Id == id).Name);
        }

        /// <summary>
        /// Builds a test room through all its checks, then sets the integration login while the
        /// room is still new, which forces one save. The next save must edit that row, not make a
        /// second one.
        /// </summary>
        [Fact]
        public async Task C7_C8_a_test_room_gets_its_lab_login_while_new_and_is_saved_once_then_edited()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            var list = await Open<DepartmentsListViewModel>(run, "Departments");
            Assert.True(list.CanAddItem);
            // An admin may add departments; four exist at start, which the searches and filters
            // below narrow.
            Assert.Equal(4, list.ItemsSource.Count);
            // A doubled space gives no empty word that would match every name.
            await run.Type("set SearchText Home  visits", "run SearchCommand");
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 1 && list.ItemsSource[0].Id == "dep-callout"));
            await run.Type("run ClearSearchCommand");
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 4));
            // The type index is looked up by enum, so reordering of `DepartmentTypes` doesn't
            // break the pick.
            await run.Type($"pick SelectedDepartmentType DepartmentTypes {list.DepartmentTypes.FindIndex(t => t.Type == Units.Departments.Enums.DepartmentTypeEnum.Station)}");
            // Two of the four departments are of the station type.
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 2));

            await run.Type("run AddNewDepartmentCommand");
            var department = Assert.IsType<DepartmentViewModel>(run.Current);
            // Failing saves in turn report the company, the name and the type before each is
            // filled in.
            await run.Type("run SaveCommand", "pick SelectedCompany Companies 0", "run SaveCommand", "set Name Room Podil", "run SaveCommand",
                $"pick SelectedDepartmentType DepartmentTypes {department.DepartmentTypes.FindIndex(t => t.Type == Units.Departments.Enums.DepartmentTypeEnum.Station)}");
            // Regions load after the type is picked, so they are polled.
            Assert.True(await AppRun.Until(() => department.DepartmentCityData.Regions != null));
            await run.Type("run SaveCommand");
            // Region and city live on the nested `DepartmentCityData` object and are set on it
            // directly rather than through `run.Type`.
            department.DepartmentCityData.SelectedRegion = department.DepartmentCityData.Regions.Single(r => r.Id == "region-kyiv");
            Assert.True(await AppRun.Until(() => department.DepartmentCityData.Cities != null));
            // Cities load after the region, so the save here is refused for the city while the
            // list is polled.
            await run.Type("run SaveCommand");
            department.DepartmentCityData.SelectedCity = department.DepartmentCityData.Cities.Single(c => c.Id == "city-kyiv");
            run.Launcher.Platform.Clipboard = "044 555 66 77";
            // After the phone paste, each failing save reports one field: email, integration type,
            // location, tax type, then payment types until card payment is allowed. The three
            // credential attempts then fail on an empty login, an empty password and a mismatched
            // confirmation.
            await run.Type("run InsertCommand", "set Email podil@", "run SaveCommand", "set Email podil@lab.example", "run SaveCommand",
                "pick SelectedIntegrationType IntegrationTypes 0", "run SaveCommand", "pick SelectedPrinovexLocation PrinovexLocations 0", "run SaveCommand",
                "pick SelectedTaxType TaxTypes 0", "run SaveCommand", "set CardPayAllowed true",
                "run ChangeIntegrationCredentialsCommand", "set Login podil", "run ChangeIntegrationCredentialsCommand", "set Password secret",
                "set ConfirmPassword secrte", "run ChangeIntegrationCredentialsCommand");
            // Thirteen alerts, matching the failing saves and credential attempts above in order.
            Said(run, "ChooseCompanyString", "EmptyDepartmentNameErrorText", "ChooseDepartmentType", "RegionNotSelectedText", "CityNotSelectedText",
                "InvalidEmailText", "ChooseIntegrationType", "EmptyPrinovexLocation", "NotSelectedTaxType", "NoPaymentTypesSelected",
                "EmptyLoginErrorText", "EmptyPasswordErrorText", "ConfirmPasswordErrorText");

            // The credentials need the department on the server, so it is saved first; the next save edits it.
            await run.Type("set ConfirmPassword secret", "run ChangeIntegrationCredentialsCommand");
            var saved = run.Server.Store.Where("departments", d => (string)d["name"] == "Room Podil").Single();
            // The editor now holds the server's ext_id, and the server row holds the typed login,
            // so the room was saved before its credentials were set.
            Assert.Equal(((string)saved["ext_id"], "podil"), (department.ExternalId, (string)saved["integration_login"]));
            await run.Type("set Comment second floor", "run SaveCommand");
            Assert.Same(list, run.Current);
            // `Single` again: the second save edited the row made by the credentials step instead
            // of adding another.
            saved = run.Server.Store.Where("departments", d => (string)d["name"] == "Room Podil").Single();
            var id = (string)saved["id"];
            // Comment, digits-only phone and the one linked city all reach the server row.
            Assert.Equal(("second floor", "0445556677", "city-kyiv"), ((string)saved["comment"], (string)saved["phone"], (string)saved["city_ids"].Single()));
            Assert.Equal("second floor", (await Mvx.Resolve<IDepartmentCacheService>().GetDepartment(id)).Comment);
            // Department-to-city links in the cache come from the push, so they are polled.
            Assert.True(await Eventually(async () => (await Mvx.Resolve<ICityCacheService>().GetCitiesForDepartment(id)).SingleOrDefault()?.Id == "city-kyiv"));
            Assert.Contains(list.ItemsSource, d => d.Id == id);

            await PushSettled();
            await list.SelectionChangedCommand.ExecuteAsync(list.ItemsSource.Single(d => d.Id == id));
            department = Assert.IsType<DepartmentViewModel>(run.Current);
            // On reopening, the nested city data reloads the saved city.
            Assert.Equal("city-kyiv", department.DepartmentCityData.SelectedCity.Id);
            await run.Type("set BankPayAllowed true", "run SaveCommand");
            Assert.Same(list, run.Current);
            Assert.True((bool)run.Server.Store.Get("departments", id)["bank_pay_allowed"]);
            // Editing only the bank payment flag keeps the city link as it was.
            Assert.Equal("city-kyiv", (string)run.Server.Store.Get("departments", id)["city_ids"].Single());
            Assert.True((await Mvx.Resolve<IDepartmentCacheService>().GetDepartment(id)).BankPayAllowed);
            Assert.Empty(run.Alerts);
        }

        /// <summary>
        /// Builds a region with its map point, adds two cities through the city editor (which first
        /// forces the region to save), then edits one city from the list and renames the region.
        /// </summary>
        [Fact]
        public async Task C9_C10_C11_a_region_with_two_cities_is_saved_and_listed_back_then_a_city_and_the_region_are_edited()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            var list = await Open<RegionsListViewModel>(run, "Regions");
            // Regions are listed in this order at start, and the first has three cities.
            Assert.Equal(new[] { "region-kyiv", "region-lviv" }, list.ItemsSource.Select(r => r.Id));
            Assert.Equal(3, list.ItemsSource[0].Cities.Count);

            // The first save is refused for the empty name; the second, with a name but no map
            // point, is refused for the location.
            await run.Type("run AddNewRegionCommand", "run SaveCommand", "set Name Odesa region", "run SaveCommand");
            var region = Assert.IsType<RegionViewModel>(run.Current);
            // The point and zoom are picked on the map screen.
            var map = region.ShowMapCommand.ExecuteAsync();
            await Shown<ChoosePointViewModel>(run);
            // On the map, a save with only latitude is refused for the location, one with latitude
            // and longitude is refused for the zoom, and the third closes the screen.
            await run.Type("set LocationLat 46.48", "run SaveCommand", "set LocationLng 30.72", "run SaveCommand", "set Zoom 9", "run SaveCommand");
            await map;
            // One editor alert and three map alerts, in the order of the saves above.
            Said(run, "EmptyNameErrorText", "ChooseLocationErrorText", "ChooseLocationErrorText", "ChooseZoom");
            // The map's values are copied back onto the region editor once the screen closes.
            Assert.Equal((46.48, 30.72, 9), (region.Lat, region.Lon, region.Zoom));

            // A city needs a saved region: the first one asks and saves it.
            run.Answers.Enqueue("y");
            // In the city editor, a save with no name is refused, then a save with a name but no
            // point is refused.
            await run.Type("run AddNewCityCommand", "run SaveCommand", "set Name Odesa", "run SaveCommand");
            var city = Assert.IsType<CityViewModel>(run.Current);
            map = city.ShowMapCommand.ExecuteAsync();
            await Shown<ChoosePointViewModel>(run);
            await run.Type("set LocationLat 46.47", "set LocationLng 30.73", "set Zoom 11", "run SaveCommand");
            await map;
            // The first city is saved from its map point; the second city gets its coordinates
            // typed directly, without the map screen.
            await run.Type("run SaveCommand", "run AddNewCityCommand", "set Name Izmail", "set Lat 45.35", "set Lon 28.84", "set Zoom 12", "run SaveCommand");
            Said(run, "EmptyNameErrorText", "ChooseLocationErrorText");
            // The region editor's city list is filled asynchronously after each city save.
            Assert.True(await AppRun.Until(() => region.CitiesForRegion.Count == 2));
            await run.Type("run SaveCommand");
            Assert.Same(list, run.Current);

            var id = (string)run.Server.Store.Where("regions", r => (string)r["name_ua"] == "Odesa region").Single()["id"];
            // Both cities are on the server under the new region's id; names are sorted before
            // comparing.
            Assert.Equal(new[] { "Izmail", "Odesa" }, run.Server.Store.Where("cities", c => (string)c["region_id"] == id).Select(c => (string)c["name_ua"]).OrderBy(x => x));
            // The region's latitude and zoom from the map reached the cache.
            Assert.Equal((46.48, 9), ((await Mvx.Resolve<IRegionCacheService>().GetRegion(id)).Lat, (await Mvx.Resolve<IRegionCacheService>().GetRegion(id)).Zoom));
            Assert.Equal(new[] { "Izmail", "Odesa" }, (await Mvx.Resolve<ICityCacheService>().GetCitiesForRegion(id)).Select(c => c.NameUa));
            // The list row for the new region carries both cities.
            var listed = list.ItemsSource.Single(r => r.Id == id);
            Assert.Equal(new[] { "Izmail", "Odesa" }, listed.Cities.Select(c => c.NameUa).OrderBy(x => x));

            // A city is edited from the list, then the region is renamed.
            await list.EditCityCommand.ExecuteAsync(listed.Cities.Single(c => c.NameUa == "Izmail"));
            await run.Type("set Name Izmail city", "run SaveCommand");
            Assert.Same(list, run.Current);
            // `First()` relies on the renamed city coming first in the cache's order.
            Assert.Equal("Izmail city", (await Mvx.Resolve<ICityCacheService>().GetCitiesForRegion(id)).First().NameUa);
            // The city collection held by the list row object from before the edit shows the new
            // name, so it was updated in place.
            Assert.Contains(listed.Cities, c => c.NameUa == "Izmail city");
            // Selecting the region row reopens the region editor.
            await list.SelectionChangedCommand.ExecuteAsync(listed);
            await run.Type("set Name Odesa oblast", "run SaveCommand");
            Assert.Same(list, run.Current);
            Assert.Equal("Odesa oblast", (string)run.Server.Store.Get("regions", id)["name_ua"]);
            Assert.Equal("Odesa oblast", list.ItemsSource.Single(r => r.Id == id).NameUa);
            // Renaming the region keeps exactly its two cities on the server.
            Assert.Equal(2, run.Server.Store.Where("cities", c => (string)c["region_id"] == id).Count);
        }

        /// <summary>
        /// Makes a mobile nurse through every check of the user editor, including a service zone
        /// and an address picked on the map, then swaps her address for a new one while the
        /// password stays untouched.
        /// </summary>
        [Fact]
        public async Task C12_C13_a_mobile_nurse_is_created_with_zone_and_address_then_her_address_is_replaced()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            var list = await Open<UsersListViewModel>(run, "Users");
            // Eight users at start; the mobile nurse role filter leaves only user-mobile-nurse.
            Assert.Equal(8, list.ItemsSource.Count);
            await run.Type($"pick SelectedRole Roles {list.Roles.FindIndex(r => r.Role == RoleEnum.MobileNurse)}");
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 1 && list.ItemsSource[0].Id == "user-mobile-nurse"));

            // Failing saves in turn: empty login, empty password, mismatched confirmation, then
            // missing role once the passwords match.
            await run.Type("run AddNewUserCommand", "run SaveCommand", "set Login nurse2", "run SaveCommand", "set Password n1", "set ConfirmPassword n2",
                "run SaveCommand", "set ConfirmPassword n1", "run SaveCommand");
            var user = Assert.IsType<UserViewModel>(run.Current);
            var data = user.UserCompanyDepartmentData;
            // The role is set on the editor directly; choosing it makes the editor fill company
            // and departments asynchronously, which the next line polls.
            user.SelectedRole = user.Roles.Single(r => r.Role == RoleEnum.MobileNurse);
            Assert.True(await AppRun.Until(() => data.SelectedCompany != null && data.Departments != null));
            // Failing saves in turn: last name, name, gender, bad email, and after a valid email
            // the missing department.
            await run.Type("run SaveCommand", "set LastName Moroz", "run SaveCommand", "set Name Iryna", "run SaveCommand", "pick CurrentGender Genders 1",
                "set Email moroz@", "run SaveCommand", "set Email moroz@lab.example", "run SaveCommand");
            // The department is set on the nested data object; its responsible cities load
            // afterwards and are polled.
            data.SelectedDepartment = data.Departments.Single(d => d.Id == "dep-callout");
            Assert.True(await AppRun.Until(() => data.ResponsibleCities != null));
            // Without a nurse category the save is refused; once it is picked, the next save is
            // refused for the missing service zone.
            await run.Type("run SaveCommand", "pick CurrentNurceCategory NurceCategories 1", "run SaveCommand");
            // Not awaited yet: the command waits for the zone screen's result.
            var zone = user.ChooseServiceZone.ExecuteAsync();
            await Shown<ChooseServiceZoneViewModel>(run);
            // The zoom typed here reaches the server as the zone's distance (3), and the address
            // text as its description.
            await run.Type("set LocationLat 50.45", "set LocationLng 30.52", "set Zoom 3", "set Address Kyiv centre", "run SaveCommand");
            await zone;
            // The save is refused because no address is added; adding an address before one is
            // chosen is refused too.
            await run.Type("run SaveCommand", "run AddUserAddressCommand");
            await ChooseAddress(run, user, "Kyiv, Khreshchatyk 5");
            // The chosen address is added; the save is then refused for the missing responsible
            // city.
            await run.Type("run AddUserAddressCommand", "run SaveCommand");
            Said(run, "EmptyLoginErrorText", "EmptyPasswordErrorText", "ConfirmPasswordErrorText", "ChooseRoleAlertText", "EmptyLastNameErrorText",
                "EmptyNameErrorText", "ChooseGenderErrorText", "InvalidEmailText", "ChooseDepartmentErrorText", "ChooseNurceCategoryErrorText",
                "ChooseServiceZoneErrorText", "AddAdressesErrorText", "ChooseAddressErrorText", "ChooseResponsibleCityErrorText");
            data.SelectedResponsibleCity = data.ResponsibleCities.Single(c => c.Id == "city-kyiv");
            run.Launcher.Platform.Clipboard = "067 111 22 33";
            await run.Type("run InsertCommand", "run SaveCommand");
            Assert.Same(list, run.Current);

            var saved = run.Server.Store.Where("users", u => (string)u["login"] == "nurse2").Single();
            var id = (string)saved["id"];
            // The server row holds the typed password, the mobile nurse role as 7, the responsible
            // city and the single department.
            Assert.Equal(("n1", 7, "city-kyiv", "dep-callout"), ((string)saved["password"], (int)saved["role"], (string)saved["responsible_city_id"], (string)saved["department_ids"].Single()));
            Assert.Equal(("Kyiv centre", 3), ((string)saved["service_zone"]["description"], (int)saved["service_zone"]["distance"]));
            Assert.Equal("0671112233", (string)saved["profile"]["phone"]);
            var cache = Mvx.Resolve<IUserCacheService>();
            Assert.Equal("Moroz", (await cache.GetUserProfile(id)).LastName);
            // User addresses in the cache are rewritten by the push, so they are polled.
            Assert.True(await Eventually(async () => (await cache.GetUserAddresses(id)).SingleOrDefault()?.Description == "Kyiv, Khreshchatyk 5"));
            Assert.Contains(list.ItemsSource, u => u.Id == id);

            // Edit: a new address in, the old one out; the password is left as it was.
            await PushSettled();
            await list.SelectionChangedCommand.ExecuteAsync(list.ItemsSource.Single(u => u.Id == id));
            user = Assert.IsType<UserViewModel>(run.Current);
            // On reopening, the nested data selects the saved responsible city again.
            Assert.Equal("city-kyiv", user.UserCompanyDepartmentData.SelectedResponsibleCity.Id);
            await ChooseAddress(run, user, "Kyiv, Volodymyrska 20");
            // The new address is added before the removal, so row 0 is still the old address when
            // it is removed.
            await run.Type("run AddUserAddressCommand", "row UserAddresses 0 RemoveUserAddressCommand", "run SaveCommand");
            Assert.Same(list, run.Current);
            saved = run.Server.Store.Get("users", id);
            // The password is unchanged and only the new address remains on the server.
            Assert.Equal(("n1", "Kyiv, Volodymyrska 20"), ((string)saved["password"], (string)saved["addresses"].Single()["description"]));
            Assert.True(await Eventually(async () => (await cache.GetUserAddresses(id)).SingleOrDefault()?.Description == "Kyiv, Volodymyrska 20"));
            Assert.Empty(run.Alerts);
        }

        [Fact]
        public async Task C14_C15_a_service_gets_prices_and_materials_per_department_then_loses_one_department()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            var cabinet = (BaseCabinetViewModel)run.Current;
            // A price changed on the server without a push is still fetched by the next sync after this device saves a service.
            var tsh = run.Server.Store.Get("department_service_info", "dsi-3");
            tsh["price"] = 310.0;
            run.Server.Store.Put("department_service_info", tsh);
            var list = await Open<ServicesListViewModel>(run, "Services");
            // The services list fills asynchronously after opening, so `ItemsSource` is null until
            // loaded.
            Assert.True(await AppRun.Until(() => list.ItemsSource != null));
            await run.Type("set SearchText TSH", "run SearchCommand");
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 1 && list.ItemsSource[0].Id == "svc-tsh"));

            // Failing steps in turn: empty name, missing category, a non-numeric default price;
            // with a valid price, adding a department row before a department is picked is
            // refused.
            await run.Type("run AddNewServiceCommand", "run SaveCommand", "set Name Ferritin", "run SaveCommand", "pick SelectedCategory Categories 0",
                "set DefaultPrice abc", "run SaveCommand", "set DefaultPrice 410.5", "set Code 3001", "run AddDepartmentServiceInfoCommand");
            var service = Assert.IsType<ServiceViewModel>(run.Current);
            // Finds a department's index by id at the moment it is called, so each pick uses the
            // current list.
            int Department(string id) => service.Departments.IndexOf(service.Departments.Single(d => d.Id == id));
            // Adding dep-station-1's row with no price is refused, then with a non-numeric price;
            // with 400 entered the material picker opens before the row is added.
            await run.Type($"pick SelectedDepartment Departments {Department("dep-station-1")}", "run AddDepartmentServiceInfoCommand", "set DepartmentPrice x",
                "run AddDepartmentServiceInfoCommand", "set DepartmentPrice 400", "run PickUpMaterialsCommand");
            // Picking a material in the picker sends it to the service screen and takes it off the picker's list.
            var picker = Assert.IsType<PickupMaterialsViewModel>(run.Current);
            // Selecting a material passes it to the service editor and removes it from the
            // picker's own list.
            await picker.SelectionChangedCommand.ExecuteAsync(picker.ItemsSource.Single(m => m.Id == "mat-serum"));
            Assert.DoesNotContain(picker.ItemsSource, m => m.Id == "mat-serum");
            // After going back, the row for dep-station-1 is added with 400 and the serum. Adding
            // dep-station-1 again with 390 is refused as a duplicate, and the 390 is not cleared
            // by the refusal, so dep-station-2 gets 390 when it is added next.
            await run.Type("back", "run AddDepartmentServiceInfoCommand", $"pick SelectedDepartment Departments {Department("dep-station-1")}",
                "set DepartmentPrice 390", "run AddDepartmentServiceInfoCommand", $"pick SelectedDepartment Departments {Department("dep-station-2")}",
                "run AddDepartmentServiceInfoCommand", "run SaveCommand");
            // Seven alerts in the order of the refused saves and adds above; the price alert
            // appears twice.
            Said(run, "EmptyServiceNameErrorText", "ChooseCategoryErrorText", "IncorrectPriceErrorText", "ChooseDepartmentErrorText", "AddPriceErrorText",
                "IncorrectPriceErrorText", "DepartmentServiceIsAlreadyExistsErrorText");
            Assert.Same(list, run.Current);
            // The search text TSH is still applied, so it is cleared for the new service to show
            // later.
            await run.Type("run ClearSearchCommand");

            var id = (string)run.Server.Store.Where("services", x => (string)x["name"] == "Ferritin").Single()["id"];
            var prices = run.Server.Store.Where("department_service_info", x => (string)x["service_id"] == id).ToDictionary(x => (string)x["department_id"]);
            // dep-station-1 kept price 400 and the one picked material.
            Assert.Equal((400.0, "mat-serum"), ((double)prices["dep-station-1"]["price"], (string)prices["dep-station-1"]["material_ids"].Single()));
            // dep-station-2 has its 390 and no materials, so the picked material went only to the
            // first row.
            Assert.Equal((390.0, 0), ((double)prices["dep-station-2"]["price"], prices["dep-station-2"]["material_ids"].Count()));
            Assert.Equal(410.5, (await Mvx.Resolve<IServiceCacheService>().GetService(id)).DefaultPrice);
            var infos = Mvx.Resolve<IDepartmentServiceInfoCacheService>();
            Assert.Equal(2, (await infos.GetDepartmentServiceInfo(id)).Count);
            await Resync(run, cabinet);
            Assert.Equal(310, (await infos.GetDepartmentServiceInfo("svc-tsh")).Single().DepartmentServiceView.Price);
            // The new service appears in the list once the cleared search has refreshed it.
            Assert.True(await AppRun.Until(() => list.ItemsSource.Any(x => x.Id == id)));

            await list.SelectionChangedCommand.ExecuteAsync(list.ItemsSource.Single(x => x.Id == id));
            service = Assert.IsType<ServiceViewModel>(run.Current);
            // The row is found by department id, since row order isn't asserted.
            var row = service.DepartmentServices.IndexOf(service.DepartmentServices.Single(x => x.DepartmentId == "dep-station-2"));
            await run.Type($"row DepartmentServices {row} RemoveDepartmentServiceCommand", "set DefaultPrice 450", "run SaveCommand");
            Assert.Same(list, run.Current);
            // The removed row is kept on the server with its deleted flag set rather than dropped.
            Assert.True((bool)run.Server.Store.Get("department_service_info", (string)prices["dep-station-2"]["id"])["deleted"]);
            Assert.Equal("dep-station-1", (await infos.GetDepartmentServiceInfo(id)).Single().DepartmentServiceView.DepartmentId);
            // The new default price shows in the list row.
            Assert.Equal(450, list.ItemsSource.Single(x => x.Id == id).Price);
            // With a department picked, a service it offers stays in the list when edited.
            await run.Type($"pick SelectedDepartment Departments {list.Departments.IndexOf(list.Departments.Single(d => d.Id == "dep-station-1"))}");
            // dep-station-1 offers four services, the new one among them.
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 4));
            await list.SelectionChangedCommand.ExecuteAsync(list.ItemsSource.Single(x => x.Id == id));
            await run.Type("set DefaultPrice 460", "run SaveCommand");
            // The edited service stays under the department filter and shows its new price.
            Assert.True(await AppRun.Until(() => list.ItemsSource.Any(x => x.Id == id && x.Price == 460)));
            Assert.Empty(run.Alerts);
        }

        [Fact]
        public async Task C16_C17_a_director_creates_a_material_and_edits_it_but_cannot_add_departments()
        {
            await using var run = await AppRun.LoggedInAsync("DIRECTOR-2222", "director");
            // Menu titles are flattened over all submenus; items with no submenu count as empty.
            var menu = ((BaseViewModel)run.Current).MenuItemsSource.SelectMany(m => m.SubItems ?? new List<CoreMenuItem>()).Select(i => i.Title).ToList();
            Assert.DoesNotContain("Regions", menu);
            // The departments list opens for a director but refuses adding; going back returns to
            // the cabinet for the next `Open`.
            Assert.False((await Open<DepartmentsListViewModel>(run, "Departments")).CanAddItem);
            await run.Type("back");

            var list = await Open<MaterialsListViewModel>(run, "Materials");
            // Materials fill asynchronously, so the count of three is polled.
            Assert.True(await AppRun.Until(() => list.ItemsSource?.Count == 3));
            await run.Type("pick SelectedMaterialCategory MaterialCategories 1");
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 1 && list.ItemsSource[0].Id == "mat-swab"));
            // A save with no name is refused, then a save with a name but no category; the
            // interpolated `{0}` is just category index 0.
            await run.Type("run AddNewMaterialCommand", "run SaveCommand", "set Name Citrate tube", "run SaveCommand", "set Code M13", "set ExternalId 13",
                $"pick SelectedMaterialCategory MaterialCategories {0}", "run SaveCommand");
            Said(run, "EmptyMaterialErrorText", "ChooseCategoryErrorText");
            Assert.Same(list, run.Current);
            var id = (string)run.Server.Store.Where("materials", m => (string)m["name"] == "Citrate tube").Single()["id"];
            // Category index 0 is mcat-tubes.
            Assert.Equal(("M13", "mcat-tubes"), ((string)run.Server.Store.Get("materials", id)["code"], (string)run.Server.Store.Get("materials", id)["category_id"]));
            Assert.Equal("M13", (await Mvx.Resolve<IMaterialsCacheService>().GetMaterial(id)).Code);

            // Search and the category filter together narrow the list to the new material alone.
            await run.Type("set SearchText Citr", "pick SelectedMaterialCategory MaterialCategories 0");
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 1 && list.ItemsSource[0].Id == id));
            // The `@ItemsSource[0]` argument passes the list's first row to the command as its
            // parameter.
            await run.Type("run SelectionChangedCommand @ItemsSource[0]", "set Description 3.2% citrate", "run SaveCommand");
            Assert.Same(list, run.Current);
            Assert.Equal("3.2% citrate", (string)run.Server.Store.Get("materials", id)["description"]);
            Assert.Equal("3.2% citrate", (await Mvx.Resolve<IMaterialsCacheService>().GetMaterial(id)).Description);
            // With the filters still set, the list shows the single edited row with its new
            // description.
            Assert.Equal("3.2% citrate", list.ItemsSource.Single().Description);
        }

        [Fact]
        public async Task C18_C19_a_director_creates_a_discount_with_picked_and_bulk_added_services_then_edits_it()
        {
            await using var run = await AppRun.LoggedInAsync("DIRECTOR-2222", "director");
            var list = await Open<DiscountsListViewModel>(run, "Discounts");
            Assert.True(list.CanAddItem);
            // One discount exists at start, and a director may add more.
            Assert.Equal("disc-pensioner", list.ItemsSource.Single().Id);

            // Failing saves in turn: empty name, missing type, an amount in words, and an amount
            // with a comma as decimal separator; 5 is accepted.
            await run.Type("run AddNewDiscountCommand", "run SaveCommand", "set Name Student 5%", "run SaveCommand", "pick SelectedDiscountType DiscountTypes 1",
                "set Amount five", "run SaveCommand", "set Amount 5,5", "run SaveCommand", "set Amount 5", "set DateStart 2026-01-01", "set DateEnd 2026-12-31", "run PickUpServicesCommand");
            var picker = Assert.IsType<PickUpServicesViewModel>(run.Current);
            await picker.SelectionChangedCommand.ExecuteAsync(picker.ItemsSource.Single(x => x.Id == "svc-glucose"));
            await run.Type("back");
            var discount = Assert.IsType<DiscountViewModel>(run.Current);
            // The discount's departments are set directly to the two whose ids start with
            // dep-station.
            discount.SelectedDepartments = new(discount.Departments.Where(d => d.Id.StartsWith("dep-station")));
            // Codes typed in bulk are looked up in the cache; only discountable services are found.
            var bulk = discount.BulkAddServicesCommand.ExecuteAsync();
            await Shown<BulkAddServicesViewModel>(run);
            // One yes answer is queued for the question this bulk step asks.
            run.Answers.Enqueue("y");
            // An empty text gives the empty-services alert and the lone code 2001 finds nothing;
            // the list of three codes succeeds and closes the bulk screen.
            await run.Type("run AddServicesCommand", "set ServicesText 2001", "run AddServicesCommand", "set ServicesText 1001, 1002, 2001", "run AddServicesCommand");
            await bulk;
            // After the bulk step the services are exactly svc-cbc and svc-glucose, the latter
            // picked earlier.
            Assert.Equal(new[] { "svc-cbc", "svc-glucose" }, discount.Services.Select(x => x.Id).OrderBy(x => x));
            await run.Type($"row Services {discount.Services.IndexOf(discount.Services.Single(x => x.Id == "svc-cbc"))} RemoveServiceCommand");
            // The removal updates `Services` asynchronously, so the count is polled.
            Assert.True(await AppRun.Until(() => discount.Services.Count == 1));
            await run.Type("run SaveCommand");
            // Six alerts, four from the editor's saves and two from the bulk screen, in order.
            Said(run, "EmptyDiscountNameErrorText", "ChooseDiscountTypeErrorText", "IncorrectDiscountErrorText", "IncorrectDiscountErrorText", "Services string empty",
                "Services not found");
            Assert.Same(list, run.Current);

            var saved = run.Server.Store.Where("discounts", d => (string)d["name"] == "Student 5%").Single();
            var id = (string)saved["id"];
            // Only svc-glucose remains on the server, and the amount is stored as 5.0.
            Assert.Equal(("svc-glucose", 5.0), ((string)saved["discount_services_ids"].Single(), (double)saved["value"]));
            Assert.Equal(new[] { "dep-station-1", "dep-station-2" }, saved["department_ids"].Select(x => (string)x).OrderBy(x => x));
            // The end date typed earlier is kept in the cache, compared at day precision.
            Assert.Equal(new DateTime(2026, 12, 31), (await Mvx.Resolve<IDiscountCacheService>().GetDiscount(id)).DateEnd?.Date);
            // Discount-to-service links in the cache come from the push, so they are polled.
            Assert.True(await Eventually(async () => (await Mvx.Resolve<IDiscountServiceCacheService>().GetServicesForDiscount(id)).SingleOrDefault()?.Id == "svc-glucose"));
            Assert.Contains(list.ItemsSource, d => d.Id == id);

            await PushSettled();
            await list.SelectionChangedCommand.ExecuteAsync(list.ItemsSource.Single(d => d.Id == id));
            discount = Assert.IsType<DiscountViewModel>(run.Current);
            // Both saved departments are selected again when the discount is reopened.
            Assert.Equal(2, discount.SelectedDepartments.Count);
            await run.Type("set Amount 7", "run SaveCommand");
            Assert.Same(list, run.Current);
            Assert.Equal(7.0, (double)run.Server.Store.Get("discounts", id)["value"]);
            Assert.Equal(7.0, (await Mvx.Resolve<IDiscountCacheService>().GetDiscount(id)).Value);
            // Changing only the amount leaves the cache with both department links.
            Assert.Equal(2, (await Mvx.Resolve<IDiscountCacheService>().GetDiscountDepartments(id)).Count);
            Assert.Empty(run.Alerts);
        }

        #region Helpers

        /// <summary>
        /// Opens a reference list from the cabinet's menu, as a user picks References > title.
        /// </summary>
        private static async Task<T> Open<T>(AppRun run, string title) where T : BaseViewModel
        {
            // `Single` requires exactly one menu item with this title across all submenus; a
            // missing or doubled title throws here.
            var item = ((BaseViewModel)run.Current).MenuItemsSource.SelectMany(m => m.SubItems ?? new List<CoreMenuItem>()).Single(i => i.Title == title);
            await item.Command.ExecuteAsync();
            // The command must have switched the current screen to a `T`, or the test fails.
            return Assert.IsType<T>(run.Current);
        }

        /// <summary>
        /// Picks a user's address point on the map screen.
        /// </summary>
        private static async Task ChooseAddress(AppRun run, UserViewModel user, string address)
        {
            // Not awaited yet: the command waits for the map screen's result.
            var choosing = user.ChooseAddress.ExecuteAsync();
            await Shown<ChoosePointViewModel>(run);
            // The address text is the only part callers vary; latitude, longitude and zoom are
            // always the same.
            await run.Type("set LocationLat 50.44", "set LocationLng 30.51", "set Zoom 1", $"set Address {address}", "run SaveCommand");
            await choosing;
        }

        /// <summary>
        /// Drops the network until the socket closes, brings it back and waits for the sync the new socket starts.
        /// </summary>
        private static async Task Resync(AppRun run, BaseCabinetViewModel cabinet)
        {
            // The handler is attached before the network drops, so a Synced change raised during
            // reconnect is never missed; `|=` keeps the flag true once set.
            var synced = false;
            cabinet.PropertyChanged += (_, e) => synced |= e.PropertyName == nameof(cabinet.SyncStatus) && cabinet.SyncStatus == SyncStatus.Synced;
            run.Launcher.Network.InternetConnectionStatus = InternetConnectionStatus.Disconnected;
            // Waiting for the socket to close first makes sure the sync awaited below comes from a
            // new socket, not the old one.
            Assert.True(await AppRun.Until(() => cabinet.SocketStatus == SocketStatus.Disconnected));
            run.Launcher.Network.InternetConnectionStatus = InternetConnectionStatus.InternetConnected;
            Assert.True(await AppRun.Until(() => synced));
        }

        /// <summary>
        /// The screen a command still running has opened (it waits there for the screen's result).
        /// </summary>
        private static async Task<T> Shown<T>(AppRun run)
        {
            // The result of `Until` is ignored; if the screen never shows, `IsType` fails on the
            // next line instead.
            await AppRun.Until(() => run.Current is T);
            return Assert.IsType<T>(run.Current);
        }

        /// <summary>
        /// The server's push of a record just saved rewrites its link rows in the cache too; by the time a person
        /// reopens the record that is done.
        /// </summary>
        private static Task PushSettled() => Task.Delay(300);

        /// <summary>
        /// A cache check that holds once background writes (the server's pushes) have settled.
        /// </summary>
        private static async Task<bool> Eventually(Func<Task<bool>> check)
        {
            // Up to 200 tries 25 ms apart, about 5 seconds, before one final try whose result is
            // returned.
            for (var i = 0; i < 200; i++)
            {
                if (await check())
                    return true;
                await Task.Delay(25);
            }
            return await check();
        }

        /// <summary>
        /// The alerts shown since the last call are the texts of these keys, in order.
        /// </summary>
        private static void Said(AppRun run, params string[] keys)
        {
            // Each key is translated and the texts must match the alert log exactly, same count
            // and same order.
            Assert.Equal(keys.Select(Translator.GetText), run.Alerts);
            // Clearing makes the next `Said` check only alerts raised after this one.
            run.Alerts.Clear();
        }

        #endregion
    }
}
