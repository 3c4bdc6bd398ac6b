/*
 * Exercises the sign-in page view model against the local content server started by
 * ContentServerFixture. It covers sign-in with per-country remembered passwords, the
 * temporary-password change popup and the reset view. Each test's constructor points
 * ConfigurationService at the fixture's countries file, registers a test device and opens a fresh
 * database. Dispose clears the countries path again. Navigation is observed through
 * RecordingRegions, which logs each region name the page asks for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Prism.Regions;
using Xunit;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Interface;
using ZalsaRen.Red.Common.Services;
using ZalsaRen.Red.WPF.Module.Properties;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.Tests
{
    /// <summary>
    /// The sign-in page's view model over the ContentServer stand-in. Outcomes that end in a message box
    /// (INotificationService takes a WPF Window) and the proxy window's save and cancel (they close a WPF window)
    /// cannot run here.
    /// </summary>
    public class LoginPageTests : IClassFixture<ContentServerFixture>, IDisposable
    {
        /// <summary>
        /// Shared by every page a test builds, so Asked collects region requests across them.
        /// </summary>
        private readonly RecordingRegions regions = new RecordingRegions();

        public LoginPageTests(ContentServerFixture server)
        {
            // Every country in this file points at the test server.
            ConfigurationService.CountriesFilePath = server.CountriesFile;
            IoCContainer.Instance.RegisterInstance<IDevice>(new LoginTests.TestDevice());
            TestDatabase.Create();
        }

        public void Dispose()
        {
            ConfigurationService.CountriesFilePath = null;
        }

        private LoginPageViewModel SignIn(string email, string password, string country, Func<LoginPageViewModel, bool> done)
        {
            // The command signs in in the background; SpinUntil polls the caller's condition for
            // up to ten seconds and the test fails if it never holds.
            var page = new LoginPageViewModel(regions) { Email = email, SelectedCountry = country, Password = password, IsRemmberPassword = true };
            page.SignInCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => done(page), 10000));
            return page;
        }

        [Fact]
        public void SignInOpensTheLibraryAndTheNextPageRemembersThePasswordPerCountry()
        {
            var first = new LoginPageViewModel(regions);
            // A fresh page lists both countries from the file, selects the first and shows the
            // internet message.
            Assert.Equal(("AU NZ", "AU", true), (string.Join(" ", first.CountryList.Select(c => c.CountryCode)), first.SelectedCountry, first.IsLoginInternetMessageShow));

            // A successful sign-in is seen through the two region lookups that navigation makes.
            SignIn("reader@example.com", "reader123", "AU", p => regions.Asked.Count == 2);
            Assert.Equal(new[] { "MainRegion", "TopRegion" }, regions.Asked);

            var next = new LoginPageViewModel(regions);
            Assert.Equal(("reader@example.com", "AU", "reader123", true, false), (next.Email, next.SelectedCountry, next.Password, next.IsRemmberPassword, next.IsLoginInternetMessageShow));
            next.SelectedCountry = "NZ";
            // Switching country loads that country's remembered password, which is empty for NZ
            // because this reader never signed in there.
            Assert.Equal(("", false), (next.Password, next.IsRemmberPassword));
            next.SelectedCountry = "AU";
            // Switching back restores the password remembered for AU.
            Assert.Equal(("reader123", true), (next.Password, next.IsRemmberPassword));
        }

        [Fact]
        public void ATemporaryPasswordKeepsThePageAndTheChangePopupShowsItsChecks()
        {
            var page = SignIn("newcomer@example.com", "welcome1", "NZ", p => p.ShowChangePasswordPopup);
            // A temporary password opens the change popup instead of navigating.
            Assert.Empty(regions.Asked);

            page.NewPassword = "12345";
            page.PasswordConfirm = "12345";
            page.SendChangePasswordCommand.Execute(null);
            Assert.Equal(Resources.PasswordToShortErrorMsg, page.ErrorMessageForChangePwd);
            page.PasswordConfirm = "newpass2";
            // Editing the confirmation clears the earlier error.
            Assert.Null(page.ErrorMessageForChangePwd);
            page.NewPassword = "newpass1";
            page.SendChangePasswordCommand.Execute(null);
            Assert.Equal(Resources.PasswordNotMatchErrorMsg, page.ErrorMessageForChangePwd);

            page.CancelChangePasswordCommand.Execute(null);
            Assert.Equal((false, null), (page.ShowChangePasswordPopup, page.ErrorMessageForChangePwd));
            // Cancelling leaves NeedChangePassword set, so the change is still owed.
            Assert.True(GlobalAccess.Instance.CurrentUserInfo.NeedChangePassword);
        }

        [Fact]
        public void AResetWithoutACountryMarksTheCountryUntilBackAtSignIn()
        {
            var page = new LoginPageViewModel(regions) { Email = "reader@example.com" };
            page.ResetPasswordCommand.Execute(null);
            // The reset command switches the page from the sign-in view to the reset view.
            Assert.Equal((false, true), (page.IsLogin, page.IsResetPassword));

            page.SelectedCountry = "";
            page.SendPassowrdReminderCommand.Execute(null);
            // With the country cleared, the reminder sets NoCountry instead of sending.
            Assert.True(page.NoCountry);

            page.CancelResetPasswordCommand.Execute(null);
            // Going back to sign-in also clears the NoCountry mark.
            Assert.Equal((true, false, false), (page.IsLogin, page.IsResetPassword, page.NoCountry));
        }

        /// <summary>
        /// A region manager with no regions that records the region names navigation asks for.
        /// </summary>
        private sealed class RecordingRegions : IRegionManager, IReadOnlyDictionary<string, IRegion>
        {
            public List<string> Asked { get; } = new List<string>();

            public IReadOnlyDictionary<string, IRegion> Regions => this;

            /// <summary>
            /// Logs each requested name and always reports no region, so navigation finds nothing
            /// to act on.
            /// </summary>
            public bool TryGetValue(string key, out IRegion value)
            {
                Asked.Add(key);
                value = null;
                return false;
            }

            public IRegion this[string key] => throw new KeyNotFoundException(key);
            public IEnumerable<string> Keys => Enumerable.Empty<string>();
            public IEnumerable<IRegion> Values => Enumerable.Empty<IRegion>();
            public int Count => 0;
            public bool ContainsKey(string key) => false;
            public IEnumerator<KeyValuePair<string, IRegion>> GetEnumerator() => Enumerable.Empty<KeyValuePair<string, IRegion>>().GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
