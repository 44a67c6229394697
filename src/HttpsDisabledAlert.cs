/*
 * Decides, through CheckState, whether a startup alert about HTTPS inspection being off can be
 * dismissed. The settings objects come from MEF imports or from the two-argument constructor. The
 * dismissed flag only moves from false to true. Once the install is not standalone or inspection
 * is found enabled, later checks return true without reading proxy settings again. The Shared
 * creation policy makes the container hand out a single instance, so the flag persists between
 * checks.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using WebMon.Common.Data;
using WebMon.Common.Interfaces;
namespace WebMon.StartUpTaskAlerter
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IAutomaticStartUpTaskAlert))]
    public class HttpsDisabledAlert : IAutomaticStartUpTaskAlert
    {
        /// <summary>
        /// Returned by GetId; the other alert in this namespace uses "1".
        /// </summary>
        public static string id = "2";
        private bool isDismissed;
        [Import(typeof(IProxySettings))]
        IProxySettings proxySettings
        {
            get;
            set;
        }
        [Import(typeof(IGeneralSettings))]
        IGeneralSettings generalSettings
        {
            get;
            set;
        }

        public HttpsDisabledAlert()
        {
            this.isDismissed = false;
        }

        /// <summary>
        /// Supplies both dependencies directly instead of through the MEF imports.
        /// </summary>
        public HttpsDisabledAlert(IProxySettings newProxySettings, IGeneralSettings newGeneralSettings)
        {
            this.isDismissed = false;
            this.proxySettings = newProxySettings;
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
                    if (!this.isDismissed)
                    {
                        ProxyHttpsSettingsData proxySettingsData = this.proxySettings.GetProxyHttpsSettings();
                        if (proxySettingsData.InspectionEnabled)
                        {
                            this.isDismissed = true;
                        }
                    }
                }
                else
                {
                    this.isDismissed = true;
                }
            }
            catch (System.Exception e)
            {
                Log.Trace.TraceEvent(TraceEventType.Warning, 0, "HttpsDisabledAlert failed to detected proxy settings, {0}", e);
                // Rethrowing after the warning passes the failure on to the caller, and the flag
                // keeps its previous value.
                throw;
            }
            // True means the alert is no longer needed.
            return this.isDismissed;
        }

        public string GetId()
        {
            return HttpsDisabledAlert.id;
        }

        public bool IsReusable()
        {
            // Do not shown this alert again
            return false;
        }
    }
}
