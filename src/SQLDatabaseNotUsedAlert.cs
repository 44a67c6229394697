/*
 * Reports the database alert as active whenever the configured database type is anything other
 * than SQL Server, reading only the database settings from general settings. Read failures are
 * traced as warnings and rethrown, and an inactive state is flagged as permanent.
 */
using System;
using System.ComponentModel.Composition;
using WebMon.Common.Interfaces;
using WebMon.Common.Data;

namespace WebMon.StartUpTaskAlerter
{
    [Export(typeof(IAutomaticStartUpTaskAlert))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SQLDatabaseNotUsedAlert : IAutomaticStartUpTaskAlert
    {
        private IGeneralSettings generalSettings;

        public string ID
        {
            get { return "3"; }
        }

        public bool IsInactiveStatePermanent
        {
            get { return true; }
        }

        [ImportingConstructor]
        public SQLDatabaseNotUsedAlert(IGeneralSettings generalSettings)
        {
            this.generalSettings = generalSettings;
        }

        public bool CheckIfActive()
        {
            // True is the default, so only a SQL Server setting clears it.
            bool isActive = true;
            try
            {
                DatabaseSettings databaseSettings = generalSettings.GetDatabaseSettings();
                // Any other DatabaseType value leaves the alert active.
                if (databaseSettings.DatabaseType == DatabaseType.SqlServer)
                {
                    isActive = false;
                }
            }
            catch (Exception e)
            {
                Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "SQLDatabaseNotUsedAlert failed to read database settings, {0}", e);
                throw;
            }

            return isActive;
        }
    }
}
