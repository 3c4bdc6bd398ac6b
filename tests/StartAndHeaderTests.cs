/*
 * Tests the first-run tour page, the header's exit and minimise keys, and the about pages using
 * only non-WPF types. The tour test checks that the HTML template and the C# side agree on
 * position field names and on the close message. The key test relies on the IoC container's
 * registered event aggregator being swapped between header construction and command execution.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Practices.Prism.PubSubEvents;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Events;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.JsonConvertEntity;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.Tests
{
    /// <summary>
    /// The first-run tour and the header's key and about paths, as far as they touch no WPF type.
    /// </summary>
    public class StartAndHeaderTests
    {
        [Fact]
        public void TourPageTakesItsSizeAndItsCloseButtonReachesTheDialogAsClose()
        {
            string page = HtmlTools.ViewtourTemplateToString();
            Assert.Contains("function setSize(json)", page);
            // Every property serialised from ViewTourPosition must be read in the page as
            // position.Name, so renaming a property without editing the template breaks this test.
            foreach (var property in JObject.FromObject(new ViewTourPosition()).Properties())
            {
                Assert.Contains("position." + property.Name, page);
            }

            // The test captures the literal string the page passes to window.external.Notify and
            // feeds it through JsObject, which must parse it into a JsData whose type is "close".
            var message = Regex.Match(page, @"window\.external\.Notify\('([^']*)'\)");
            Assert.True(message.Success);
            JsData received = null;
            new JsObject(data => received = data).Notify(message.Groups[1].Value);
            Assert.Equal("close", received.type);
        }

        [Fact]
        public void ExitAndMinimiseKeysArePublishedToWhatTheHeaderSubscribed()
        {
            var events = new EventAggregator();
            // The aggregator is registered before the header is built so that the header
            // subscribes on this instance.
            IoCContainer.Instance.RegisterInstance<IEventAggregator>(events);
            var header = new HeaderViewModel();
            Assert.True(events.GetEvent<ApplicationExitKeyEnterEvent>().Contains(header.ExitMenuPopup));
            Assert.True(events.GetEvent<MinimiseApplicationKeyEnterEvent>().Contains(header.ExitTrayClick));

            // A second aggregator without the header, so its handlers (which open windows) do not run.
            var probe = new EventAggregator();
            // Registering a new aggregator means the commands must publish on whichever aggregator
            // is registered when they run, not one captured earlier.
            IoCContainer.Instance.RegisterInstance<IEventAggregator>(probe);
            var keys = new List<string>();
            probe.GetEvent<ApplicationExitKeyEnterEvent>().Subscribe(i => keys.Add("exit"));
            probe.GetEvent<MinimiseApplicationKeyEnterEvent>().Subscribe(i => keys.Add("minimise"));
            WindowEventbindingViewModel.ApplicationExistCommand.Execute(null);
            WindowEventbindingViewModel.ApplicationMinimiseCommand.Execute(null);
            // The exit command runs first, so its key is recorded before the minimise key.
            Assert.Equal(new[] { "exit", "minimise" }, keys);
        }

        [Fact]
        public void AboutPagesCarryTheStyleAndTheMarkersTheHeaderFills()
        {
            const string style = "<style> body{overflow:auto; } </style>";
            Assert.Contains(style, SettingsUtil.Instance.GetZalsaRenInfo(style));
            string app = SettingsUtil.Instance.GetZalsaRenRedInfo(style);
            Assert.Contains(style, app);
            // The app page must keep these comment markers so that the header can replace them
            // with the sync time and version text.
            Assert.Contains("<!--#SyncTime#-->", app);
            Assert.Contains("<!--#VersionInformation#-->", app);
        }
    }
}
