/*
 * Tests the plug-in through composition alone, with a StandInHost whose settable state stands in
 * for the host's services. Each alert check builds a fresh default host, applies one change,
 * composes, and calls CheckIfActive on the alert with the wanted ID. A FailingHost checks which
 * alerts pass on an exception from a service. The settings test works on a copy of the alert file
 * in a temporary folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using WebMon.Common.Data;
using WebMon.Common.Interfaces;
using WebMon.StandIn;
using Xunit;

namespace WebMon.StartUpTaskAlerter.Tests
{
    /// <summary>
    /// Reaches the plug-in as the host does: composes its assembly through the stand-in host and
    /// takes the parts from the container.
    /// </summary>
    public class AlerterTests
    {
        /// <summary>
        /// Each call builds a new container, so each part is created again and sees the host's
        /// current state.
        /// </summary>
        private static CompositionContainer Compose(StandInHost host)
        {
            return host.Compose(new AssemblyCatalog(typeof(StartUpTaskAlertSettings).Assembly));
        }

        private static IAutomaticStartUpTaskAlert Alert(StandInHost host, string id)
        {
            // Single throws when no alert or more than one alert has the ID, so a missing or
            // duplicate ID fails the test.
            return Compose(host).GetExportedValues<IAutomaticStartUpTaskAlert>().Single(alert => alert.ID == id);
        }

        private static bool IsActive(string id, Action<StandInHost> setUp)
        {
            // Defaults are Standalone, SqlServer, DalUpdated, no pending jobs, and no users,
            // devices or agents; setUp changes only what a case needs.
            StandInHost host = new StandInHost();
            setUp(host);
            return Alert(host, id).CheckIfActive();
        }

        [Fact]
        public void LoadYieldsSevenAlertsAndTheSettingsPart()
        {
            CompositionContainer container = Compose(new StandInHost());

            IEnumerable<string> ids = container.GetExportedValues<IAutomaticStartUpTaskAlert>().Select(alert => alert.ID).OrderBy(id => id);

            // Assert.Equal compares the sequences in order, which is why the IDs are sorted first.
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, ids);
            Assert.NotNull(container.GetExportedValue<IStartUpTaskAlertSettings>());
        }

        [Fact]
        public void NoProxyTrafficDetectedCountsUsersOfTheLastYear()
        {
            DateTime now = DateTime.Now;
            // The test expects users seen 1 and 400 days back to make the alert active, but users
            // seen 1 and 300 days back not to, so only the 300-day user falls in the counted
            // range.
            Assert.True(IsActive("1", host => host.UsersSeen = new List<DateTime> { now.AddDays(-1), now.AddDays(-400) }));
            Assert.False(IsActive("1", host => host.UsersSeen = new List<DateTime> { now.AddDays(-1), now.AddDays(-300) }));
            // Enterprise with no users at all is still expected inactive.
            Assert.False(IsActive("1", host => host.VersionType = WebMonVersionType.Enterprise));
        }

        [Fact]
        public void HttpsScanningNotEnabledNeedsStandaloneWithInspectionOff()
        {
            Assert.True(IsActive("2", host => host.InspectionEnabled = false));
            Assert.False(IsActive("2", host => host.InspectionEnabled = true));
            Assert.False(IsActive("2", host => host.VersionType = WebMonVersionType.Enterprise));
        }

        [Fact]
        public void SQLDatabaseNotUsedUnlessSqlServer()
        {
            Assert.True(IsActive("3", host => host.DatabaseType = DatabaseType.Embedded));
            Assert.False(IsActive("3", host => host.DatabaseType = DatabaseType.SqlServer));
        }

        [Fact]
        public void ProxyAuthenticationDisabledNeedsStandaloneWithAuthenticationOff()
        {
            Assert.True(IsActive("4", host => host.AuthenticationEnabled = false));
            Assert.False(IsActive("4", host => host.AuthenticationEnabled = true));
            Assert.False(IsActive("4", host => host.VersionType = WebMonVersionType.Enterprise));
        }

        [Fact]
        public void DalUpdateWhileAJobIsPending()
        {
            // PendingJobs 1 makes IsAnyJobPending true and 0 makes it false.
            Assert.True(IsActive("5", host => host.PendingJobs = 1));
            Assert.False(IsActive("5", host => host.PendingJobs = 0));
        }

        [Fact]
        public void DalUpdateErrorOnErrorOrUntriggeredWithNoJobPending()
        {
            Assert.True(IsActive("6", host => host.DalUpdateStatus = DataImporterStatusType.DalUpdateError));
            Assert.True(IsActive("6", host => host.DalUpdateStatus = DataImporterStatusType.DalUpdatedNotTriggered));
            // A pending job turns the untriggered status from active to inactive.
            Assert.False(IsActive("6", host => { host.DalUpdateStatus = DataImporterStatusType.DalUpdatedNotTriggered; host.PendingJobs = 1; }));
            Assert.False(IsActive("6", host => host.DalUpdateStatus = DataImporterStatusType.DalUpdated));
        }

        [Fact]
        public void OutdatedAgentsCountsOnlyRequestsOfTheLastDay()
        {
            DateTime now = DateTime.Now;
            // Only an outdated agent whose last request was an hour back makes the alert active;
            // two days back, or not outdated, it stays inactive.
            Assert.True(IsActive("7", host => host.Agents.Add(new AgentInfo { Outdated = true, LastRequest = now.AddHours(-1) })));
            Assert.False(IsActive("7", host => host.Agents.Add(new AgentInfo { Outdated = true, LastRequest = now.AddDays(-2) })));
            Assert.False(IsActive("7", host => host.Agents.Add(new AgentInfo { Outdated = false, LastRequest = now.AddHours(-1) })));
        }

        [Fact]
        public void AFailingHostIsRethrownByEveryAlertButProxyAuthentication()
        {
            // FailingHost redeclares the service interfaces, so calls made through them reach its
            // throwing members and not the inherited ones.
            CompositionContainer container = Compose(new FailingHost());

            foreach (IAutomaticStartUpTaskAlert alert in container.GetExportedValues<IAutomaticStartUpTaskAlert>())
            {
                if (alert.ID == "4")
                {
                    // Alert 4 is expected to report active even though every service throws.
                    Assert.True(alert.CheckIfActive());
                }
                else
                {
                    Assert.Throws<InvalidOperationException>(() => alert.CheckIfActive());
                }
            }
        }

        [Fact]
        public void SettingsListDismissAndEnableAlertsInTheFile()
        {
            // A random folder keeps the copied alert file apart from other runs and from the
            // original copy in the output folder.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string file = Path.Combine(folder, "Data", "startuptasksalerts.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "startuptasksalerts.xml"), file);
            StandInHost host = new StandInHost { ApplicationPath = folder };
            IStartUpTaskAlertSettings settings = Compose(host).GetExportedValue<IStartUpTaskAlertSettings>();
            try
            {
                Assert.Equal(7, settings.GetStartUpTaskAlertList().Count());

                settings.DisableStartupTaskAlert("3");
                // A second composition reads the file again, so a missing "3" shows that the
                // dismissal was written to the file.
                IEnumerable<string> reread = Compose(host).GetExportedValue<IStartUpTaskAlertSettings>().GetStartUpTaskAlertList().Select(alert => alert.id);
                Assert.Equal(new[] { "1", "2", "4", "5", "6", "7" }, reread);

                settings.EnableStartupTaskAlert("3");
                Assert.Contains(settings.GetStartUpTaskAlertList(), alert => alert.id == "3");

                // Dismissing or enabling an unknown ID such as "99" must leave the file's bytes
                // unchanged.
                byte[] before = File.ReadAllBytes(file);
                settings.DisableStartupTaskAlert("99");
                settings.EnableStartupTaskAlert("99");
                Assert.Equal(before, File.ReadAllBytes(file));
            }
            finally
            {
                // Runs even when an assertion fails, deleting the folder and the file copied into
                // it.
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A host whose every service throws.
        /// </summary>
        private class FailingHost : StandInHost, IGeneralSettings, IProxySettings, IDataLayer, IDataImporter, IAgentsInfoManager
        {
            /// <summary>
            /// Every service member throws the same exception type, which the failing-host test
            /// expects back from the alerts.
            /// </summary>
            ApplicationInfo IGeneralSettings.GetApplicationInfo() => throw new InvalidOperationException("host failed");

            DatabaseSettings IGeneralSettings.GetDatabaseSettings() => throw new InvalidOperationException("host failed");

            DataImporterStatusType IGeneralSettings.GetDalUpdateStatus() => throw new InvalidOperationException("host failed");

            ProxyHttpsSettingsData IProxySettings.GetProxyHttpsSettings() => throw new InvalidOperationException("host failed");

            ProxySettingsData IProxySettings.GetProxySettings() => throw new InvalidOperationException("host failed");

            int IDataLayer.GetCount(EntityType entityType, DataFilter filter) => throw new InvalidOperationException("host failed");

            bool IDataImporter.IsAnyJobPending() => throw new InvalidOperationException("host failed");

            IEnumerable<AgentInfo> IAgentsInfoManager.GetAgentsInfo(AgentInfoColumnFilter filter, PageInfo pageInfo, SortInfo sortInfo) => throw new InvalidOperationException("host failed");
        }
    }
}
