// Stands in for the host program's common library (WebMon.Common): the interfaces that the
// plug-in implements or imports, with only the members that it calls.
using System.Collections.Generic;
using WebMon.Common.Data;

namespace WebMon.Common.Interfaces
{
    /// <summary>
    /// A start-up task alert that checks by itself whether it applies.
    /// </summary>
    public interface IAutomaticStartUpTaskAlert
    {
        string ID { get; }

        bool IsInactiveStatePermanent { get; }

        bool CheckIfActive();
    }

    /// <summary>
    /// The list of start-up task alerts and their dismissed state.
    /// </summary>
    public interface IStartUpTaskAlertSettings
    {
        IEnumerable<TaskAlert> GetStartUpTaskAlertList();

        void DisableStartupTaskAlert(string id);

        void EnableStartupTaskAlert(string id);
    }

    /// <summary>
    /// The host's general settings.
    /// </summary>
    public interface IGeneralSettings
    {
        ApplicationInfo GetApplicationInfo();

        DatabaseSettings GetDatabaseSettings();

        DataImporterStatusType GetDalUpdateStatus();
    }

    /// <summary>
    /// The host's proxy settings.
    /// </summary>
    public interface IProxySettings
    {
        ProxyHttpsSettingsData GetProxyHttpsSettings();

        ProxySettingsData GetProxySettings();
    }

    /// <summary>
    /// The host's data store.
    /// </summary>
    public interface IDataLayer
    {
        int GetCount(EntityType entityType, DataFilter filter);
    }

    /// <summary>
    /// The host's data importer.
    /// </summary>
    public interface IDataImporter
    {
        bool IsAnyJobPending();
    }

    /// <summary>
    /// The host's register of agents.
    /// </summary>
    public interface IAgentsInfoManager
    {
        IEnumerable<AgentInfo> GetAgentsInfo(AgentInfoColumnFilter filter, PageInfo pageInfo, SortInfo sortInfo);
    }

    /// <summary>
    /// Writes an object to a file and reads it back.
    /// </summary>
    public interface ISerializer<T>
    {
        void Serialize(T obj, string path);

        T Deserialize(string path);
    }
}
