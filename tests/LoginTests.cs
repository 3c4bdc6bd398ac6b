/*
 * Starts a local content server process for each test class and checks the login layer against it
 * over HTTP. It covers sign-in with local validation and service refusals, password reset and
 * change, session restore on reopening, and ping. ContentServerFixture copies the server's data
 * into a temp folder and launches the built server on a free loopback port. It writes a countries
 * file pointing every country at that server and blocks until ping answers. Tests read or edit
 * that data folder to observe or steer the server. LoginTests opens a fresh database per test and
 * changes its TestDevice's ID to sign in from several machines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Interface;
using ZalsaRen.Red.Common.Services;

namespace ZalsaRen.Red.Tests
{
    /// <summary>
    /// Starts the ContentServer stand-in on a free loopback port over a temp copy of its data, and writes a countries
    /// file naming that port.
    /// </summary>
    public sealed class ContentServerFixture : IDisposable
    {
        private readonly Process server;

        public ContentServerFixture()
        {
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\'));   // tests/bin/<Config>/net10.0
            // Four parents up from the output folder (framework, configuration, bin, tests) is the
            // repository root; the server's build is found under matching configuration and
            // framework folder names.
            string root = output.Parent.Parent.Parent.Parent.FullName;
            string dll = Path.Combine(root, "stubs", "ContentServer", "bin", output.Parent.Name, output.Name, "ContentServer.dll");
            // A unique folder per fixture, so different runs never share server state.
            DataDir = Path.Combine(Path.GetTempPath(), "zrr-server", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            string data = Path.Combine(root, "stubs", "ContentServer", "data");
            // devices.json is not copied, so the server starts with no device records.
            foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories).Where(f => Path.GetFileName(f) != "devices.json"))
            {
                string copy = Path.Combine(DataDir, Path.GetRelativePath(data, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            string url = "http://127.0.0.1:" + FreePort();
            // Uses the dotnet host named by DOTNET_HOST_PATH when the test host sets it, otherwise
            // dotnet from PATH.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { UseShellExecute = false };
            foreach (var arg in new[] { dll, "--urls", url, "--data", DataDir, "--Logging:LogLevel:Default=Warning" })
            {
                start.ArgumentList.Add(arg);
            }
            server = Process.Start(start);
            CountriesFile = CountriesAt(url);
            using (var http = new HttpClient())
            {
                // Retries ping every 200 ms while the process runs: attempts 0 to 99 may fail
                // quietly, and a failure on attempt 100 or after the server exits propagates and
                // fails fixture creation.
                for (int i = 0; ; i++)
                {
                    try
                    {
                        http.PostAsync(url + "/api/ping", new StringContent("{}")).Result.EnsureSuccessStatusCode();
                        break;
                    }
                    catch (Exception) when (i < 100 && !server.HasExited)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
        }

        /// <summary>The server's data folder.</summary>
        public string DataDir { get; }

        /// <summary>A countries file naming the server.</summary>
        public string CountriesFile { get; }

        /// <summary>A countries file whose every service address is the given one.</summary>
        public static string CountriesAt(string url)
        {
            // Leaves CountriesFilePath null so the map is not read from a file set earlier;
            // callers wanting the new file assign it themselves, as the ping test does.
            ConfigurationService.CountriesFilePath = null;
            var countries = ConfigurationService.GetAllCountryMap();
            countries.ForEach(c => c.ServiceAddress = url);
            string file = Path.Combine(Path.GetTempPath(), "zrr-countries-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, JsonConvert.SerializeObject(countries));
            return file;
        }

        /// <summary>Has the server offer a title at the given version, as raising its currentVersion in library.json does.</summary>
        internal void OfferVersion(int bookId, int version)
        {
            // Changes only the first title with that bookId; First throws if none matches.
            EditLibrary(library => library["titles"].First(t => (int)t["bookId"] == bookId)["currentVersion"] = version);
        }

        /// <summary>Applies an edit to the server's library.json and returns the text it held before.</summary>
        internal string EditLibrary(Action<JObject> edit)
        {
            string file = Path.Combine(DataDir, "library.json");
            // The previous text is returned so a test can write it back and undo the edit.
            string before = File.ReadAllText(file);
            var library = JObject.Parse(before);
            edit(library);
            File.WriteAllText(file, library.ToString());
            return before;
        }

        /// <summary>
        /// Points the countries at this server, registers a test device, opens a fresh database and signs the sample
        /// reader in; the caller clears ConfigurationService.CountriesFilePath when done.
        /// </summary>
        internal TestDatabase SignInReader()
        {
            ConfigurationService.CountriesFilePath = CountriesFile;
            IoCContainer.Instance.RegisterInstance<IDevice>(new LoginTests.TestDevice());
            var dir = TestDatabase.Create();
            // Blocks on Result, so any outcome other than Success fails the calling test.
            Assert.Equal(LoginStatusEnum.Success, LoginUtil.Instance.ValidateUserLogin("reader@example.com", "reader123", "AU", false, "").Result);
            return dir;
        }

        public static int FreePort()
        {
            // Port 0 lets the OS choose an unused port, which is read from the bound endpoint and
            // released by Stop.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Waits for exit so the data folder is no longer in use when it is deleted.
            server.Kill();
            server.WaitForExit();
            Directory.Delete(DataDir, true);
            File.Delete(CountriesFile);
        }
    }

    /// <summary>
    /// Sign-in, passwords, the stored session and ping, over HTTP to the ContentServer stand-in.
    /// </summary>
    public class LoginTests : IClassFixture<ContentServerFixture>, IDisposable
    {
        private const string Reader = "reader@example.com";
        private readonly ContentServerFixture server;
        private readonly TestDevice device = new TestDevice();
        /// <summary>
        /// Kept so tests can Reopen the database and check what persists.
        /// </summary>
        private readonly TestDatabase dir;

        public LoginTests(ContentServerFixture server)
        {
            this.server = server;
            ConfigurationService.CountriesFilePath = server.CountriesFile;
            // The per-test instance, whose Id the refusal test changes.
            IoCContainer.Instance.RegisterInstance<IDevice>(device);
            dir = TestDatabase.Create();
        }

        public void Dispose()
        {
            ConfigurationService.CountriesFilePath = null;
        }

        private static Task<LoginStatusEnum> SignIn(string email, string password, string country = "AU", bool remember = true)
        {
            return LoginUtil.Instance.ValidateUserLogin(email, password, country, remember, "");
        }

        [Fact]
        public async Task SignInSetsTheUserAndRemembersThePassword()
        {
            // The email is trimmed and lowercased before use, so the stored email matches Reader.
            Assert.Equal(LoginStatusEnum.Success, await SignIn("  Reader@example.com ", "reader123"));

            var user = GlobalAccess.Instance.CurrentUserInfo;
            Assert.Equal((Reader, "Alex Reader", "AU", false, "reader123"), (user.Email, user.FullName, user.Country.CountryCode, user.NeedChangePassword, user.TypedPassword));
            Assert.False(string.IsNullOrEmpty(user.Token));
            Assert.Equal(Reader, LoginUtil.Instance.GetLastUserLoginInfo().Email);
            Assert.Equal("reader123", LoginUtil.Instance.GetInfoOfLoggedUserByEmailCountry(Reader, "AU").TypedPassword);
            // Remembered passwords are kept per email and country, so there is no record for NZ.
            Assert.Null(LoginUtil.Instance.GetInfoOfLoggedUserByEmailCountry(Reader, "NZ"));
        }

        [Fact]
        public async Task LocalChecksComeBeforeTheService()
        {
            // Local validation order: empty fields, malformed email and password, missing
            // password, then missing country; none of these sets a user or a last login.
            Assert.Equal(LoginStatusEnum.EmptyEmailAndEmptyPwdMsg, await SignIn("", ""));
            Assert.Equal(LoginStatusEnum.InvalidEmailAndInvalidPwdMsg, await SignIn("reader@", "12345"));
            Assert.Equal(LoginStatusEnum.ValidEmailAndEmptyPwdMsg, await SignIn(Reader, null));
            Assert.Equal(LoginStatusEnum.NotSelectCountryMsg, await SignIn(Reader, "reader123", ""));
            Assert.Null(GlobalAccess.Instance.CurrentUserInfo);
            Assert.Null(LoginUtil.Instance.GetLastUserLoginInfo());
        }

        [Fact]
        public async Task ServiceRefusalsMapToTheirStatuses()
        {
            Assert.Equal(LoginStatusEnum.EmailOrPwdErrorMsg, await SignIn(Reader, "wrong-password"));
            Assert.Equal(LoginStatusEnum.AccountNotExistErrorMsg, await SignIn("nobody@example.com", "reader123"));
            // Two devices sign in; a third gets Limit534 and sets no user, and a reset from it is
            // refused as a device mismatch.
            foreach (var id in new[] { "device-A", "device-B" })
            {
                device.Id = id;
                Assert.Equal(LoginStatusEnum.Success, await SignIn(Reader, "reader123"));
            }
            GlobalAccess.Instance.CurrentUserInfo = null;
            device.Id = "device-C";
            Assert.Equal(LoginStatusEnum.Limit534, await SignIn(Reader, "reader123"));
            Assert.Null(GlobalAccess.Instance.CurrentUserInfo);
            Assert.Equal(PasswordResetEnum.DeviceIdNotMatch, await LoginUtil.Instance.ResetPassword(Reader, "AU"));
        }

        [Fact]
        public async Task ResetThenChangeTheTemporaryPassword()
        {
            Assert.Equal(PasswordResetEnum.InvalidEmail, await LoginUtil.Instance.ResetPassword("newcomer", "NZ"));
            Assert.Equal(PasswordResetEnum.AccountNotExist, await LoginUtil.Instance.ResetPassword("newcomer@example.com", "AU"));
            Assert.Equal(PasswordResetEnum.Success, await LoginUtil.Instance.ResetPassword("newcomer@example.com", "NZ"));
            // Entry 1 of the server's accounts file is this account; the reset replaced its
            // password and marked it temporary.
            var account = JArray.Parse(File.ReadAllText(Path.Combine(server.DataDir, "accounts.json")))[1];
            string temporary = (string)account["password"];
            Assert.NotEqual("welcome1", temporary);
            Assert.True((bool)account["temporary"]);

            Assert.Equal(LoginStatusEnum.Success, await SignIn("newcomer@example.com", temporary, "NZ"));
            Assert.True(GlobalAccess.Instance.CurrentUserInfo.NeedChangePassword);
            dir.Reopen();
            Assert.Null(GlobalAccess.Instance.CurrentUserInfo);   // a temporary password leaves no session
            // Signed in again so ChangePassword has a current user.
            await SignIn("newcomer@example.com", temporary, "NZ");

            // Length and match are checked first; a successful change also becomes the remembered
            // password for NZ.
            Assert.Equal(PasswordChangeEnum.ShortPassword, await LoginUtil.Instance.ChangePassword("12345", "12345", true));
            Assert.Equal(PasswordChangeEnum.NotMatch, await LoginUtil.Instance.ChangePassword("newpass1", "newpass2", true));
            Assert.Equal(PasswordChangeEnum.Success, await LoginUtil.Instance.ChangePassword("newpass1", "newpass1", true));
            Assert.Equal("newpass1", LoginUtil.Instance.GetInfoOfLoggedUserByEmailCountry("newcomer@example.com", "NZ").TypedPassword);

            GlobalAccess.Instance.CurrentUserInfo = null;
            // After the change the temporary password is refused, and the new one signs in without
            // NeedChangePassword.
            Assert.Equal(LoginStatusEnum.EmailOrPwdErrorMsg, await SignIn("newcomer@example.com", temporary, "NZ"));
            Assert.Equal(LoginStatusEnum.Success, await SignIn("newcomer@example.com", "newpass1", "NZ"));
            Assert.False(GlobalAccess.Instance.CurrentUserInfo.NeedChangePassword);
        }

        [Fact]
        public async Task InitRestoresTheSessionUntilLogout()
        {
            // With remember off, the restored session keeps the token but TypedPassword comes back
            // empty.
            await SignIn(Reader, "reader123", remember: false);
            string token = GlobalAccess.Instance.CurrentUserInfo.Token;

            dir.Reopen();
            var user = GlobalAccess.Instance.CurrentUserInfo;
            Assert.Equal((Reader, "AU", token, ""), (user.Email, user.Country.CountryCode, user.Token, user.TypedPassword));

            LoginUtil.Instance.Logout();
            Assert.Null(GlobalAccess.Instance.CurrentUserInfo);
            // Logout also removes the token from the server's device records.
            Assert.DoesNotContain(token, File.ReadAllText(Path.Combine(server.DataDir, "devices.json")));
            dir.Reopen();
            Assert.Null(GlobalAccess.Instance.CurrentUserInfo);
            // The last user's email survives logout, so the sign-in page can prefill it.
            Assert.Equal(Reader, LoginUtil.Instance.GetLastUserLoginInfo().Email);
        }

        [Fact]
        public async Task PingAndSignInFollowTheService()
        {
            var monitor = new ConnectionMonitor();
            Assert.True(await monitor.PingService("AU"));

            // A freshly released port with nothing listening makes ping fail and turns sign-in and
            // reset into connection statuses.
            ConfigurationService.CountriesFilePath = ContentServerFixture.CountriesAt("http://127.0.0.1:" + ContentServerFixture.FreePort());
            Assert.False(await monitor.PingService("AU"));
            Assert.Equal(LoginStatusEnum.WebExceptionMsg, await SignIn(Reader, "reader123"));
            Assert.Equal(PasswordResetEnum.Error, await LoginUtil.Instance.ResetPassword(Reader, "AU"));

            // A stored proxy that makes no address is a connection failure, not a crash.
            ConfigurationService.CountriesFilePath = server.CountriesFile;
            // Port 70000 is above the TCP maximum of 65535, so no proxy address can be formed.
            SettingsUtil.Instance.SaveProxy(new ClientProxy(false, "proxy.invalid", "70000", "", ""));
            Assert.Equal(LoginStatusEnum.WebExceptionMsg, await SignIn(Reader, "reader123"));
        }

        internal sealed class TestDevice : IDevice
        {
            /// <summary>
            /// Each test starts as device-A; the refusal test switches to other IDs.
            /// </summary>
            public string Id { get; set; } = "device-A";

            public string GetDeviceID() => Id;
            public string GetDeviceOS() => "test";
            public DeviceTypeEnum GetDeviceType() => DeviceTypeEnum.Window;
            public string GetEreaderVersion() => "1.0.0";
            public string GetDeviceName() => null;
        }
    }
}
