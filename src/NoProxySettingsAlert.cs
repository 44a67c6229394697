/*
 * Decides at startup whether a warning about missing proxy settings can be dismissed, judging by
 * how many devices the data layer has recorded over the past year. Non-standalone installs dismiss
 * it straight away. Standalone installs count Device entities in that window and dismiss once more
 * than one is found. Dependencies come from MEF imports or the two-argument constructor. The
 * Shared policy keeps a single instance whose dismissed flag, once true, is never reset.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using WebMon.Common.Data;
using WebMon.Common.Interfaces;
namespace WebMon.StartUpTaskAlerter
{
    [Export(typeof(IAutomaticStartUpTaskAlert))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class NoProxySettingsAlert : IAutomaticStartUpTaskAlert
    {
        /// <summary>
        /// The look-back window for device counting, ending at the moment of each check.
        /// </summary>
        public static TimeSpan timeSpanForAlert = new TimeSpan(365, 0, 0, 0);
        public static string id = "1";
        bool isDismissed;
        [Import(typeof(IDataLayer))]
        private IDataLayer dataLayer
        {
            get;
            set;
        }
        [Import(typeof(IGeneralSettings))]
        private IGeneralSettings generalSettings
        {
            get;
            set;
        }

        public NoProxySettingsAlert()
        {
            this.isDismissed = false;
        }

        public NoProxySettingsAlert(IDataLayer newDataLayer, IGeneralSettings newGeneralSettings)
        {
            this.isDismissed = false;
            this.dataLayer = newDataLayer;
            this.generalSettings = newGeneralSettings;
        }

        /// <summary>
        /// CheckState returns the boolean true, if this alert is no longer needed.
        /// </summary>
        public bool CheckState()
        {
            try
            {
                ApplicationInfo appInfo = this.generalSettings.GetApplicationInfo();
                if (appInfo.VersionType == WebMonVersionType.Standalone)
                {
                    // Unlike the HTTPS alert, there is no dismissed-flag guard here, so the count
                    // query runs on every standalone check, even after dismissal.
                    DataFilter df = new DataFilter();
                    df.DateRange = new DateRange();
                    df.DateRange.End = System.DateTime.Now;
                    df.DateRange.Start = System.DateTime.Now.Subtract(NoProxySettingsAlert.timeSpanForAlert);
                    int numUsers = this.dataLayer.GetCount(EntityType.Device, df);
                    Log.Trace.TraceEvent(TraceEventType.Information, 0, "Number of connected users detected: {0}", numUsers);
                    // A count of zero or one leaves the alert active; two or more dismiss it.
                    if (numUsers > 1)
                    {
                       this.isDismissed = true;
                    }
                }
                else
                {
                    Log.Trace.TraceEvent(TraceEventType.Information, 0, "WebMonVersionType is not standalone");
                    this.isDismissed = true;
                }
            }
            catch (System.Exception e)
            {
                Log.Trace.TraceEvent(TraceEventType.Warning, 0, "NoProxySettingsDetected Alert failed to detect number of connected users, {0}", e);
                // The failure is rethrown to the caller, and the flag keeps its previous value.
                throw;
            }
            return this.isDismissed;
        }

        public string GetId()
        {
            return NoProxySettingsAlert.id;
        }

        public bool IsReusable()
        {
            // Do not shown this alert again
            return false;
        }
    }
}
