// Stands in for the host program's common library (WebMon.Common): the data types that the
// plug-in reads, with only the members that it uses.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WebMon.Common.Data
{
    public enum WebMonVersionType
    {
        Standalone,
        Enterprise
    }

    public enum EntityType
    {
        User,
        Device
    }

    public enum DataImporterStatusType
    {
        DalUpdated,
        DalUpdateError,
        DalUpdatedNotTriggered
    }

    public enum DatabaseType
    {
        SqlServer,
        Embedded
    }

    public class ApplicationInfo
    {
        public WebMonVersionType VersionType { get; set; }

        public string ApplicationPath { get; set; }
    }

    public class ProxyHttpsSettingsData
    {
        public bool InspectionEnabled { get; set; }
    }

    public class ProxySettingsData
    {
        public bool AuthenticationEnabled { get; set; }
    }

    public class DatabaseSettings
    {
        public DatabaseType DatabaseType { get; set; }
    }

    public class DateRange
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }
    }

    public class DataFilter
    {
        public DateRange DateRange { get; set; }
    }

    public class AgentInfo
    {
        public bool Outdated { get; set; }

        public DateTime LastRequest { get; set; }
    }

    public class AgentInfoColumnFilter
    {
    }

    public class PageInfo
    {
        public int RecordCount { get; set; }

        public int StartRecord { get; set; }
    }

    public class SortInfo
    {
    }

    /// <summary>
    /// The stored list of start-up task alerts.
    /// </summary>
    [DataContract]
    public class TaskAlerts
    {
        [DataMember]
        public List<TaskAlert> TaskAlertList { get; set; }
    }

    /// <summary>
    /// One start-up task alert and whether the user dismissed it.
    /// </summary>
    [DataContract]
    public class TaskAlert
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string alertName { get; set; }

        [DataMember]
        public bool isDismissed { get; set; }
    }
}
