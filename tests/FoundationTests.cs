using System.Linq;
using SQLite;
using Xunit;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Services;

namespace ZalsaRen.Red.Tests
{
    public class FoundationTests
    {
        private static bool HasColumn(string table, string column)
        {
            // Reads columns from the live connection, so it reflects the schema after migration.
            return GlobalAccess.Instance.Connection.GetTableInfo(table).Any(c => c.Name == column);
        }

        [Fact]
        public void InitRunsTheMigrationOnceAndKeepsItsSchema()
        {
            var dir = TestDatabase.Create();
            // A row written before reopening shows that the migration fills TypedPassword on
            // existing rows with an empty string.
            GlobalAccess.Instance.Connection.Execute("INSERT INTO [User] (Email) VALUES (?)", "a@example.com");

            dir.Reopen();

            var db = GlobalAccess.Instance.Connection;
            // user_version 1 marks the migration as applied, so reopening does not run it again.
            Assert.Equal(1, db.ExecuteScalar<int>("PRAGMA user_version"));
            Assert.True(HasColumn("User", "TypedPassword"));
            Assert.True(HasColumn("DLBook", "GroupOrder"));
            foreach (var table in new[] { "SearchTermDictionary", "GroupCovers", "GroupMapping", "Settings" })
            {
                Assert.NotEmpty(db.GetTableInfo(table));
            }
            Assert.Equal("", db.ExecuteScalar<string>("SELECT TypedPassword FROM [User] WHERE Email = ?", "a@example.com"));
        }

        [Fact]
        public void SettingsReadBackAfterReopen()
        {
            var dir = TestDatabase.Create();
            var settings = SettingsUtil.Instance;
            // A new database has no proxy and an empty last-synced time.
            Assert.Null(settings.GetProxyInfo());
            Assert.Equal("", settings.GetLastSyncedTime());
            settings.SaveFontSize(3);
            // CloseGroup turns group mode off, which reads back as false after reopening.
            settings.CloseGroup();
            settings.SaveProxy(new ClientProxy(true, "proxy.local", "", "user", "secret"));
            settings.SaveLastSyncedTime(new System.DateTime(2024, 5, 6, 7, 8, 0, System.DateTimeKind.Utc));
            // Written with raw SQL to show that SettingsEnum lookups read rows added outside
            // SettingsUtil.
            GlobalAccess.Instance.Connection.Execute("INSERT INTO Settings (name, value) VALUES ('AppPreviewVersion', '3.2')");

            dir.Reopen();

            Assert.Equal(3, settings.GetFontSize());
            Assert.False(settings.GetGroupMode());
            var proxy = settings.GetProxyInfo();
            Assert.Equal(("proxy.local", "", "user", "secret", true),
                (proxy.Host, proxy.Port, proxy.UserName, proxy.Password, proxy.EnableProxyCredential));
            // The stored UTC time is read back converted to local time, to the minute.
            Assert.Equal(new System.DateTime(2024, 5, 6, 7, 8, 0, System.DateTimeKind.Utc).ToLocalTime().ToString("yyyy-MM-dd HH:mm"),
                settings.GetLastSyncedTime());
            Assert.Equal("3.2", settings.GetSettingValueBySettingName(SettingsEnum.AppPreviewVersion).Value);
        }

        [Fact]
        public void SaveFontSizeRefusesAnIndexOutsideTheList()
        {
            TestDatabase.Create();
            // Index 4 is past the list, and the refused save leaves the default index 1.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => SettingsUtil.Instance.SaveFontSize(4));
            Assert.Equal(1, SettingsUtil.Instance.GetFontSize());
        }

        [Fact]
        public void EveryCountryHasAServiceAddressAndTerms()
        {
            var countries = ConfigurationService.GetAllCountryMap();
            Assert.NotEmpty(countries);
            Assert.All(countries, c =>
            {
                Assert.StartsWith("http://127.0.0.1:", c.ServiceAddress);
                Assert.NotNull(c.ContactUs.PostToUs);
                Assert.Equal(c.TermsAndConditions, SettingsUtil.Instance.GetTermsAndConditionsByCountryCode(c.CountryCode));
            });
        }
    }
}
