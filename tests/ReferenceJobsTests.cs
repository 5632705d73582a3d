using MvvmCross.Platform;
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
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            var list = await Open<PatientsListViewModel>(run, "Patients");
            Assert.Equal(2, list.ItemsSource.Count);
            await run.Type("set SearchText Olena", "run SearchCommand");
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 1 && list.ItemsSource[0].Id == "pat-2"));

            await run.Type("set SearchText Shevchuk olha", "run AddNewPatientCommand");
            var patient = Assert.IsType<PatientViewModel>(run.Current);
            Assert.Equal(("Shevchuk", "Olha"), (patient.LastName, patient.Name));
            await run.Type("set LastName null", "run SaveCommand", "set LastName Shevchuk", "set Name null", "run SaveCommand", "set Name Olha",
                "run SaveCommand", "pick CurrentGender Genders 1", "run SaveCommand", "set SelectedDate 2100-01-01", "run SaveCommand",
                "set SelectedDate 1990-05-06", "set Email olha@", "run SaveCommand", "set Email olha@ukr.net");
            Said(run, "EmptyLastNameErrorText", "EmptyNameErrorText", "ChooseGenderErrorText", "SelectBirthdayDateErrorText",
                "InvalidBirthdayDateErrorText", "Patient.InvalidEmail.Error");

            // Relatives come from the cache's autocomplete; the same one twice is refused.
            await run.Type("run AddRelationshipCommand", "set AutocompleteText Petrenko Iv");
            Assert.True(await AppRun.Until(() => patient.PatientsAutocomplete?.Count == 1));
            await run.Type("pick SelectedPatient PatientsAutocomplete 0", "pick SelectedRelationships PatientRelationships 4", "run AddRelationshipCommand",
                "run AddRelationshipCommand", "set AutocompleteText Petrenko Ol");
            Assert.True(await AppRun.Until(() => patient.PatientsAutocomplete?.SingleOrDefault()?.Id == "pat-2"));
            await run.Type("pick SelectedPatient PatientsAutocomplete 0", "pick SelectedRelationships PatientRelationships 1", "run AddRelationshipCommand");
            Said(run, "ChooseRelationshipsErrorText", "PatientIsAlreadyAddedErrorText");
            run.Launcher.Platform.Clipboard = "+38 (050) 123-45-67";
            await run.Type("run InsertCommand", "run SaveCommand");
            Assert.Same(list, run.Current);

            var saved = run.Server.Store.Where("patients", p => (string)p["last_name"] == "Shevchuk").Single();
            var id = (string)saved["id"];
            Assert.Equal("380501234567", (string)saved["phone"]);
            Assert.Equal(new[] { "pat-1", "pat-2" }, saved["relationships"].Select(r => (string)r["patient_id"]).OrderBy(x => x));
            var cache = Mvx.Resolve<IPatientCacheService>();
            Assert.Equal("olha@ukr.net", (await cache.GetPatient(id)).Email);
            // The server's update_patient push rewrites the same rows meanwhile.
            Assert.True(await Eventually(async () => (await cache.GetPatientRelationships(id)).Count == 2));
            Assert.Contains(list.ItemsSource, p => p.Id == id);

            // Edit: one relative removed, a comment added; closing asks and saves.
            await list.SelectionChangedCommand.ExecuteAsync(list.ItemsSource.Single(p => p.Id == id));
            patient = Assert.IsType<PatientViewModel>(run.Current);
            Assert.Equal(2, patient.RelatedPatients.Count);
            run.Answers.Enqueue("y");
            await run.Type($"row RelatedPatients {patient.RelatedPatients.IndexOf(patient.RelatedPatients.Single(r => r.Id == "pat-1"))} RemovePatientCommand",
                "set Comment call after 5", "run CloseCommand");
            Assert.True(await AppRun.Until(() => run.Current == list));
            Assert.Equal("pat-2", (string)run.Server.Store.Get("patients", id)["relationships"].Single()["patient_id"]);
            Assert.True(await Eventually(async () => (await cache.GetPatientRelationships(id)).SingleOrDefault()?.Id == "pat-2"));
            Assert.Equal("call after 5", list.ItemsSource.Single(p => p.Id == id).Comment);
        }

        [Fact]
        public async Task C3_C4_C6_a_doctor_is_created_with_a_found_clinic_and_one_made_on_the_spot_then_edited()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            var list = await Open<DoctorsListViewModel>(run, "Doctors");
            Assert.Equal(2, list.ItemsSource.Count);
            await run.Type("pick SelectedRegion Regions 0");
            Assert.True(await AppRun.Until(() => list.Cities != null));
            await run.Type($"pick SelectedCity Cities {list.Cities.IndexOf(list.Cities.Single(c => c.Id == "city-brovary"))}");
            Assert.True(await AppRun.Until(() => list.ItemsSource.Count == 1 && list.ItemsSource[0].Id == "doc-2"));

            await run.Type("set SearchText Koval", "run AddNewDoctorCommand");
            var doctor = Assert.IsType<DoctorViewModel>(run.Current);
            await run.Type("set Name Ivan", "set SelectedDate 2100-01-01", "run SaveCommand", "pick SelectedRegion Regions 0");
            Assert.True(await AppRun.Until(() => doctor.Cities != null));
            await run.Type("run SaveCommand", $"pick SelectedCity Cities {doctor.Cities.IndexOf(doctor.Cities.Single(c => c.Id == "city-brovary"))}", "run SaveCommand",
                "set SelectedDate 1970-02-03", "run AddClinicCommand", "set AutocompleteText Brovary");
            Assert.True(await AppRun.Until(() => doctor.ClinicsAutocomplete?.Count == 1));
            await run.Type("pick SelectedClinic ClinicsAutocomplete 0", "run AddClinicCommand", "run AddClinicCommand");
            Said(run, "RegionNotSelectedText", "CityNotSelectedText", "InvalidBirthdayDateErrorText", "ChooseClinicErrorText", "CurrentClinicIsAlreadyAddedErrorText");

            // A clinic made from the doctor comes back selected, ready to link.
            var making = doctor.AddNewClinicCommand.ExecuteAsync();
            var clinic = await Shown<ClinicViewModel>(run);
            run.Launcher.Platform.Clipboard = "044 222 00 09";
            await run.Type("run SaveCommand", "set Name Podil clinic", "run SaveCommand", "pick SelectedRegion Regions 0");
            Assert.True(await AppRun.Until(() => clinic.Cities != null));
            await run.Type("run SaveCommand", "pick SelectedCity Cities 0", "run InsertCommand", "run SaveCommand");
            await making;
            Said(run, "EmptyNameErrorText", "RegionNotSelectedText", "CityNotSelectedText");
            Assert.Equal("Podil clinic", doctor.SelectedClinic.Name);
            run.Launcher.Platform.Clipboard = "050 765 43 21";
            await run.Type("run AddClinicCommand", "run InsertCommand", "run SaveCommand");
            Assert.Same(list, run.Current);

            var newClinic = run.Server.Store.Where("clinics", c => (string)c["name"] == "Podil clinic").Single();
            Assert.Equal("0442220009", (string)newClinic["phone"]);
            var saved = run.Server.Store.Where("doctors", d => (string)d["last_name"] == "Koval").Single();
            var id = (string)saved["id"];
            Assert.Equal(("0507654321", "city-brovary"), ((string)saved["phone"], (string)saved["city_id"]));
            Assert.Equal(new[] { "clinic-2", (string)newClinic["id"] }.OrderBy(x => x), saved["clinic_ids"].Select(c => (string)c).OrderBy(x => x));
            var clinics = Mvx.Resolve<IClinicCacheService>();
            Assert.Equal(2, (await clinics.GetClinicsForDoctor(id)).Count);
            Assert.Contains(list.ItemsSource, d => d.Id == id);

            // Edit: one clinic unlinked, the other renamed through its own editor.
            await list.SelectionChangedCommand.ExecuteAsync(list.ItemsSource.Single(d => d.Id == id));
            doctor = Assert.IsType<DoctorViewModel>(run.Current);
            Assert.Equal("city-brovary", doctor.SelectedCity.Id);
            var index = doctor.DoctorClinics.IndexOf(doctor.DoctorClinics.Single(c => c.Id == "clinic-2"));
            await run.Type($"row DoctorClinics {index} RemoveClinicCommand");
            var editing = doctor.DoctorClinics.Single().EditClinicCommand.ExecuteAsync();
            await Shown<ClinicViewModel>(run);
            await run.Type("set Name Podil family clinic", "run SaveCommand");
            await editing;
            Assert.Equal("Podil family clinic", doctor.DoctorClinics.Single().Name);
            await run.Type("run SaveCommand");
            Assert.Same(list, run.Current);
            Assert.Equal((string)newClinic["id"], (string)run.Server.Store.Get("doctors", id)["clinic_ids"].Single());
            Assert.Equal("Podil family clinic", (string)run.Server.Store.Get("clinics", (string)newClinic["id"])["name"]);
            Assert.Equal("Podil family clinic", (await clinics.GetClinicsForDoctor(id)).Single().Name);
            Assert.Empty(run.Alerts);
        }

        #region Helpers

        /// <summary>
        /// Opens a reference list from the cabinet's menu, as a user picks References > title.
        /// </summary>
        private static async Task<T> Open<T>(AppRun run, string title) where T : BaseViewModel
        {
            var item = ((BaseViewModel)run.Current).MenuItemsSource.SelectMany(m => m.SubItems ?? new List<CoreMenuItem>()).Single(i => i.Title == title);
            await item.Command.ExecuteAsync();
            return Assert.IsType<T>(run.Current);
        }

        /// <summary>
        /// The screen a command still running has opened (it waits there for the screen's result).
        /// </summary>
        private static async Task<T> Shown<T>(AppRun run)
        {
            await AppRun.Until(() => run.Current is T);
            return Assert.IsType<T>(run.Current);
        }

        /// <summary>
        /// A cache check that holds once background writes (the server's pushes) have settled.
        /// </summary>
        private static async Task<bool> Eventually(Func<Task<bool>> check)
        {
            for (var i = 0; i < 200 && !await check(); i++)
                await Task.Delay(25);
            return await check();
        }

        /// <summary>
        /// The alerts shown since the last call are the texts of these keys, in order.
        /// </summary>
        private static void Said(AppRun run, params string[] keys)
        {
            Assert.Equal(keys.Select(Translator.GetText), run.Alerts);
            run.Alerts.Clear();
        }

        #endregion
    }
}
