/*
 * Checks that starting the program leaves a first start with a saved active receive folder and
 * firstRun cleared.
 */
using Xunit;

namespace PhotoSync.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartBuildsTheMainFormAndItsLoadSetsUpTheReceiveFolder()
        {
            PhotoSync main = ProgramFixture.Main;

            // Load's initDefaultValues gives a first start one active receive folder.
            Assert.True(ProgramFixture.WaitFor(() => Properties.Settings.Default.receiveDirectories != null));
            Assert.NotNull(Properties.Settings.Default.receiveDirectories.getActiveFolder());
            // By this point Load has ended the first run.
            Assert.False(Properties.Settings.Default.firstRun);
        }
    }
}
