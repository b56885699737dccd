using System;
using System.IO;
using AbCommons.Models;
using AbDefault;
using WashAndGo.Services;
using Xunit;

namespace WashAndGo.Tests.Program
{
    /// <summary>
    /// The user's own profile name, kept in WindowsProfileSettings.json in the application's folder
    /// under the local application data (which Mono takes from XDG_DATA_HOME).
    /// </summary>
    [Collection("Environment")]
    public sealed class WindowsProfileServiceTests : IDisposable
    {
        private readonly string _savedDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        /// <summary>
        /// AppInformation is static and shared, so it is restored in Dispose.
        /// </summary>
        private readonly AppInformation _savedAppInformation = AbstractApplication.AppInformation;
        private readonly string _root = Path.Combine(Path.GetTempPath(), "profile-" + Guid.NewGuid().ToString("N"));

        public WindowsProfileServiceTests()
        {
            Directory.CreateDirectory(_root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _root);
            // The settings path under XDG_DATA_HOME takes its two folder names from this
            // AppInformation, as the last assert checks.
            AbstractApplication.AppInformation = new AppInformation { CompanyName = "Obrotia", AppName = "WashAndGo" };
        }

        public void Dispose()
        {
            AbstractApplication.AppInformation = _savedAppInformation;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _savedDataHome);
            Directory.Delete(_root, true);
        }

        [Fact]
        public void ACustomNameIsKeptForTheNextStart()
        {
            // SaveCustomName returns the name it saved.
            Assert.Equal("Jane Doe", new WindowsProfileService(null).SaveCustomName("Jane Doe"));

            // A new service reads the file again, as at the next start.
            var afterRestart = new WindowsProfileService(null);

            Assert.Equal("Jane Doe", afterRestart.GetProfileName());
            Assert.True(File.Exists(Path.Combine(_root, "Obrotia", "WashAndGo", "WindowsProfileSettings.json")));
        }
    }
}
