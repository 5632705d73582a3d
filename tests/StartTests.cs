using welbeTra.Core.ViewModels;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Core.ViewModels.General;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// Jobs A1–A3: the first screen on a fresh data folder, activation and login.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public async Task A_fresh_device_is_activated_then_a_nurse_logs_in_to_the_test_room()
        {
            await using var run = await AppRun.StartAsync();
            Assert.IsType<ActivationViewModel>(run.Current);

            await run.Type("set ActivationCode WRONG-0000", "run ActivateCommand");
            Assert.IsType<ActivationViewModel>(run.Current);
            Assert.Single(run.Alerts);

            await run.Type("set ActivationCode NURSE-4444", "run ActivateCommand");
            Assert.IsType<LoginViewModel>(run.Current);

            await run.Type("set Login nurse", "set Password wrong", "run LoginCommand");
            Assert.IsType<LoginViewModel>(run.Current);
            Assert.Equal(2, run.Alerts.Count);

            await run.Type("set Password nurse123", "run LoginCommand");
            var room = Assert.IsType<TestRoomViewModel>(run.Current);
            Assert.True(await AppRun.Until(() => room.SyncStatus == Common.Enums.SyncStatus.Synced));
        }
    }
}
