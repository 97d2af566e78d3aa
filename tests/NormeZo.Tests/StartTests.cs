/*
 * Checks the main window that the shared Program fixture started: it is loaded, its read and
 * input-data modules exist, and no balance board is present.
 */
using Xunit;

namespace NormeZo.Tests
{
    [Collection("Program")]
    public class StartTests
    {
        [Fact]
        public void MainWindowStartsWithItsModulesAndNoBoard()
        {
            Assert.True(Program.MainWnd.IsLoaded);
            Assert.NotNull(Program.MainWnd.ReadModule);
            Assert.NotNull(Program.MainWnd.InputDataModule);
            Assert.False(Program.MainWnd.BalanceBoard.IsDevicePresent);
        }
    }
}
