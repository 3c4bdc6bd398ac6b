/*
 * Exercises module code that needs no WPF type: the publication setting view model's zoom, the MD5
 * helper, the zip package manager and the XML settings serializer. The zoom test shares one event
 * aggregator between the container, the view model and a subscriber that records every font size
 * the view model publishes. The view model starts from the font size saved in settings beforehand.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using Xunit;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Events;
using ZalsaRen.Red.WPF.Module.Implementation;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.Tests
{
    /// <summary>
    /// Module code that touches no WPF type, driven on net10.
    /// </summary>
    public class ModuleTests
    {
        [Fact]
        public void ZoomStaysWithinTheFourFontSizesAndKeepsTheChoice()
        {
            TestDatabase.Create();
            var events = new EventAggregator();
            // The aggregator is registered before the view model is built, so the key events and
            // the published sizes go through the same instance the subscription below listens on.
            IoCContainer.Instance.RegisterInstance<IEventAggregator>(events);
            var published = new List<double>();
            events.GetEvent<ContentFontSizeChangeEvent>().Subscribe(published.Add);
            SettingsUtil.Instance.SaveFontSize(3);

            var vm = new PublicationSettingViewModel();
            // Both zoom items are off until SetZoomItemViewState(true), and the key events
            // published next change nothing: had zoom-out acted, the ID would read 2 rather than
            // 3.
            Assert.False(vm.ZoomInEnabled || vm.ZoomOutEnabled);
            events.GetEvent<ZoomInKeyEnterEvent>().Publish(0);
            events.GetEvent<ZoomOutKeyEnterEvent>().Publish(0);
            vm.SetZoomItemViewState(true);
            Assert.Equal((3, false, true), (vm.CurrentFont.ID, vm.ZoomInEnabled, vm.ZoomOutEnabled));

            // At ID 3 zoom-in is disabled, so the key leaves the size alone and publishes nothing.
            events.GetEvent<ZoomInKeyEnterEvent>().Publish(0);
            Assert.Equal(3, vm.CurrentFont.ID);
            Assert.Empty(published);

            // Three steps down from ID 3 reach ID 0; the fourth step is ignored, so only three
            // sizes are published.
            for (int i = 0; i < 4; i++)
            {
                vm.ZoomOutMenuItemCommand.Execute(null);
            }
            // Worked numbers: ID 2 is 18, ID 1 is 15 and ID 0 is 12.
            Assert.Equal(new[] { 18, 15, 12.0 }, published);
            Assert.Equal((0, true, false), (vm.CurrentFont.ID, vm.ZoomInEnabled, vm.ZoomOutEnabled));
            // The choice is written through to settings, not only held by the view model.
            Assert.Equal(0, SettingsUtil.Instance.GetFontSize());

            // Zooming in from 0 lands on ID 1 and publishes 15 as the fourth entry.
            events.GetEvent<ZoomInKeyEnterEvent>().Publish(0);
            Assert.Equal((1, 15.0), (vm.CurrentFont.ID, published[3]));
        }

        [Fact]
        public void DeviceIdHashIsLowerHexOfTheUtf8Text()
        {
            // The text has non-ASCII letters, so the digest depends on encoding them as UTF-8; it
            // is compared as 32 lowercase hex digits.
            Assert.Equal("49c5f675b49037b6044b803ac9d1a6d7", new Cryptogram().GetMD5("Grüße"));
        }

        [Fact]
        public void PackageUnpacksWhatWasZippedAndStopsWhenCancelled()
        {
            var dir = TestDatabase.Create();
            // ZipFileManager resolves folder and zip names below the test root, as the
            // Path.Combine checks on dir.Root show.
            var zip = new ZipFileManager(dir);
            Directory.CreateDirectory(Path.Combine(dir.Root, "src"));
            File.WriteAllText(Path.Combine(dir.Root, "src", "toc.json"), "[{\"TOCId\":1}]");
            // Bytes 0 and 255 check that an entry comes back byte for byte rather than through a
            // text encoding.
            File.WriteAllBytes(Path.Combine(dir.Root, "src", "1.html"), new byte[] { 0, 1, 2, 255 });
            zip.CreateZipFile("src", "5.zip");

            Directory.CreateDirectory(Path.Combine(dir.Root, "out"));
            zip.DepressFile("5.zip", "out", CancellationToken.None);
            Assert.Equal("[{\"TOCId\":1}]", File.ReadAllText(Path.Combine(dir.Root, "out", "toc.json")));
            Assert.Equal(new byte[] { 0, 1, 2, 255 }, File.ReadAllBytes(Path.Combine(dir.Root, "out", "1.html")));
            // The folder "new" was never created, so unpacking creates it.
            zip.DepressFile("5.zip", "new", CancellationToken.None);
            Assert.True(File.Exists(Path.Combine(dir.Root, "new", "toc.json")));

            Directory.CreateDirectory(Path.Combine(dir.Root, "cancelled"));
            // An already cancelled token makes DepressFile throw before any entry is written,
            // leaving the target folder empty.
            Assert.Throws<System.OperationCanceledException>(
                () => zip.DepressFile("5.zip", "cancelled", new CancellationToken(true)));
            Assert.Empty(Directory.GetFiles(Path.Combine(dir.Root, "cancelled")));
        }

        [Fact]
        public void AutoUpdateChoicesSurviveASaveAndReload()
        {
            var dir = TestDatabase.Create();
            var xml = new XmlSerialization<UserAutoUpdateTitleSetting>(Path.Combine(dir.Root, "LocalData", "UserAutoUpdateSetting.xml"));
            // No XML file exists yet, so deserializing yields null rather than an empty list.
            Assert.Null(xml.XmlDeserialize());

            Assert.True(xml.XmlSerilize(new List<UserAutoUpdateTitleSetting>
            {
                new UserAutoUpdateTitleSetting { UserName = "a@example.com", AutoUpdate = true },
                new UserAutoUpdateTitleSetting { UserName = "b@example.com", AutoUpdate = false },
            }));

            // Entries come back in the order they were saved.
            var read = xml.XmlDeserialize();
            Assert.Equal(new[] { ("a@example.com", true), ("b@example.com", false) },
                read.ConvertAll(s => (s.UserName, s.AutoUpdate)));
        }
    }
}
