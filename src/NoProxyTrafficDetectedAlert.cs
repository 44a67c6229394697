/*
 * Keeps the no-proxy-traffic alert active on a standalone installation until the data layer counts
 * more than one user over a trailing window. Non-standalone versions are reported inactive, and an
 * inactive result is flagged as permanent. Failures in settings or data access are traced as
 * warnings and rethrown.
 */
using System;
using System.Diagnostics;
using System.ComponentModel.Composition;
using WebMon.Common.Data;
using WebMon.Common.Interfaces;

namespace WebMon.StartUpTaskAlerter
{
    [Export(typeof(IAutomaticStartUpTaskAlert))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class NoProxyTrafficDetectedAlert : IAutomaticStartUpTaskAlert
    {
        private IDataLayer dataLayer;
        private IGeneralSettings generalSettings;

        /// <summary>
        /// Length of the look-back window, 365 days. Because it is public, static and writable, any
        /// change affects every instance.
        /// </summary>
        public static TimeSpan timeSpanForAlert = new TimeSpan(365, 0, 0, 0);

        public string ID
        {
            get { return "1"; }
        }

        public bool IsInactiveStatePermanent
        {
            get { return true; }
        }

        [ImportingConstructor]
        public NoProxyTrafficDetectedAlert(IDataLayer dataLayer, IGeneralSettings generalSettings)
        {
            this.dataLayer = dataLayer;
            this.generalSettings = generalSettings;
        }

        public bool CheckIfActive()
        {
            bool isActive = true;
            try
            {
                ApplicationInfo applicationInfo = generalSettings.GetApplicationInfo();
                if (applicationInfo.VersionType == WebMonVersionType.Standalone)
                {
                    DataFilter dataFilter = new DataFilter();
                    dataFilter.DateRange = new DateRange();
                    // The window ends now and starts one window length earlier, so a check at noon
                    // covers users from noon 365 days before until now.
                    dataFilter.DateRange.End = DateTime.Now;
                    dataFilter.DateRange.Start = DateTime.Now.Subtract(timeSpanForAlert);

                    int connectedUsersCount = dataLayer.GetCount(EntityType.User, dataFilter);
                    Log.Trace.TraceEvent(TraceEventType.Information, 0, "Number of connected users detected: {0}", connectedUsersCount);

                    // The test is strictly more than one: a count of 0 or 1 keeps the alert
                    // active, and 2 or more clears it.
                    if (connectedUsersCount > 1)
                    {
                        isActive = false;
                    }
                }
                else
                {
                    Log.Trace.TraceEvent(TraceEventType.Information, 0, "WebMonVersionType is not standalone");

                    //If its not a standalone version this alert will change to inactive 
                    isActive = false;    
                }
            }
            catch (Exception e)
            {
                Log.Trace.TraceEvent(TraceEventType.Warning, 0, "NoProxySettingsDetected Alert failed to detect number of connected users, {0}", e);
                throw;
            }

            return isActive;
        }
    }
}
