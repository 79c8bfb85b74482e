/*
 * Launches the app and checks the login page texts and the asset files it wrote under
 * XDG_DATA_HOME.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace ConclaveApp.Tests
{
    public class StartTests : AppTest
    {
        public StartTests(AppFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void StartReachesTheLoginPageWithTheServersTextsAndTheAssets()
        {
            Launch();

            See("page: LOGIN (LogIn)");
            See("Registered email");
            See("India – Africa Conclave 2025");
            var assets = Path.Combine(System.Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "asset");
            // There must be one file per asset the server's store lists, so a missing or extra
            // file changes the count.
            Assert.Equal(Fixture.Server.Store.AssetFiles().Count(), Directory.GetFiles(assets).Length);
            Assert.True(File.Exists(Path.Combine(assets, "NoRecord.png")));
        }
    }
}
