// Stands in for the host program that loads the plug-in: the services it hands in, computed from
// plain settable state, and its composition step.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using WebMon.Common.Data;
using WebMon.Common.Interfaces;

namespace WebMon.StandIn
{
    /// <summary>
    /// The host's services over plain state, and the host's composition of a plug-in catalog.
    /// </summary>
    public class StandInHost : IGeneralSettings, IProxySettings, IDataLayer, IDataImporter, IAgentsInfoManager
    {
        public WebMonVersionType VersionType { get; set; }

        public string ApplicationPath { get; set; }

        public DatabaseType DatabaseType { get; set; }

        public DataImporterStatusType DalUpdateStatus { get; set; }

        public bool InspectionEnabled { get; set; }

        public bool AuthenticationEnabled { get; set; }

        /// <summary>
        /// The number of import jobs waiting to run.
        /// </summary>
        public int PendingJobs { get; set; }

        /// <summary>
        /// When each user was last seen.
        /// </summary>
        public List<DateTime> UsersSeen { get; set; } = new List<DateTime>();

        /// <summary>
        /// When each device was last seen.
        /// </summary>
        public List<DateTime> DevicesSeen { get; set; } = new List<DateTime>();

        public List<AgentInfo> Agents { get; set; } = new List<AgentInfo>();

        /// <summary>
        /// Composes the catalog's parts, with this object exported as each of the host's services.
        /// </summary>
        public CompositionContainer Compose(ComposablePartCatalog catalog)
        {
            CompositionContainer container = new CompositionContainer(catalog);
            CompositionBatch batch = new CompositionBatch();
            batch.AddExportedValue<IGeneralSettings>(this);
            batch.AddExportedValue<IProxySettings>(this);
            batch.AddExportedValue<IDataLayer>(this);
            batch.AddExportedValue<IDataImporter>(this);
            batch.AddExportedValue<IAgentsInfoManager>(this);
            container.Compose(batch);
            return container;
        }

        public ApplicationInfo GetApplicationInfo()
        {
            return new ApplicationInfo { VersionType = this.VersionType, ApplicationPath = this.ApplicationPath };
        }

        public DatabaseSettings GetDatabaseSettings()
        {
            return new DatabaseSettings { DatabaseType = this.DatabaseType };
        }

        public DataImporterStatusType GetDalUpdateStatus()
        {
            return this.DalUpdateStatus;
        }

        public ProxyHttpsSettingsData GetProxyHttpsSettings()
        {
            return new ProxyHttpsSettingsData { InspectionEnabled = this.InspectionEnabled };
        }

        public ProxySettingsData GetProxySettings()
        {
            return new ProxySettingsData { AuthenticationEnabled = this.AuthenticationEnabled };
        }

        /// <summary>
        /// Counts the users or devices last seen within the filter's date range.
        /// </summary>
        public int GetCount(EntityType entityType, DataFilter filter)
        {
            List<DateTime> seen = entityType == EntityType.User ? this.UsersSeen : this.DevicesSeen;
            return seen.Count(time => time >= filter.DateRange.Start && time <= filter.DateRange.End);
        }

        public bool IsAnyJobPending()
        {
            return this.PendingJobs > 0;
        }

        /// <summary>
        /// Returns one page of the agents; the filter and sort order are not applied.
        /// </summary>
        public IEnumerable<AgentInfo> GetAgentsInfo(AgentInfoColumnFilter filter, PageInfo pageInfo, SortInfo sortInfo)
        {
            return this.Agents.Skip(pageInfo.StartRecord).Take(pageInfo.RecordCount).ToList();
        }
    }
}
