/*
 * Reports the HTTPS scanning alert as active only on a standalone installation whose proxy HTTPS
 * inspection is turned off. It reads the version type from general settings first and consults
 * proxy settings only for standalone versions. Failures are traced and rethrown, and an inactive
 * result is flagged as permanent.
 */
using System;
using System.ComponentModel.Composition;
using WebMon.Common.Interfaces;
using WebMon.Common.Data;

namespace WebMon.StartUpTaskAlerter
{
    [Export(typeof(IAutomaticStartUpTaskAlert))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class HttpsScanningNotEnabledAlert : IAutomaticStartUpTaskAlert
    {
        private IProxySettings proxySettings;
        private IGeneralSettings generalSettings;

        public string ID
        {
            get { return "2"; }
        }

        public bool IsInactiveStatePermanent
        {
            get { return true; }
        }

        [ImportingConstructor]
        public HttpsScanningNotEnabledAlert(IProxySettings proxySettings, IGeneralSettings generalSettings)
        {
            this.proxySettings = proxySettings;
            this.generalSettings = generalSettings;
        }

        public bool CheckIfActive()
        {
            // Stays true only when the standalone branch finds inspection off.
            bool isActive = true;
            try
            {
                ApplicationInfo applicationInfo = generalSettings.GetApplicationInfo();
                if (applicationInfo.VersionType == WebMonVersionType.Standalone)
                {
                    // In the standalone case, inspection enabled clears the alert and inspection
                    // disabled leaves it active.
                    ProxyHttpsSettingsData proxyHttpsSettingsData = proxySettings.GetProxyHttpsSettings();
                    if (proxyHttpsSettingsData.InspectionEnabled)
                    {
                        isActive = false;
                    }
                }
                else
                {
                    // Every non-standalone version reports inactive without reading proxy
                    // settings.
                    isActive = false;
                }
            }
            catch (Exception e)
            {
                Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "HttpsDisabledAlert failed to detected proxy settings, {0}", e);
                throw;
            }

            return isActive;
        }
    }
}
