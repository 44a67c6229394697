/*
 * Reports the proxy authentication alert as active on a standalone installation whose proxy
 * authentication is disabled, and inactive on other versions. Settings are read through
 * MEF-injected services, and an inactive result is flagged as permanent.
 */
using System;
using WebMon.Common.Interfaces;
using WebMon.Common.Data;
using System.ComponentModel.Composition;

namespace WebMon.StartUpTaskAlerter
{
    [Export(typeof(IAutomaticStartUpTaskAlert))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ProxyAuthenticationDisabledAlert : IAutomaticStartUpTaskAlert
    {
        private IProxySettings proxySettings;
        private IGeneralSettings generalSettings;

        public string ID
        {
            get { return "4"; }
        }

        public bool IsInactiveStatePermanent
        {
            get { return true; }
        }

        [ImportingConstructor]
        public ProxyAuthenticationDisabledAlert(IProxySettings proxySettings, IGeneralSettings generalSettings)
        {
            this.proxySettings = proxySettings;
            this.generalSettings = generalSettings;
            // Traced at Information level, which the shared trace source drops by default.
            Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Proxy Authentication Disabled Alert is created");
        }

        public bool CheckIfActive()
        {
            bool isActive = true;
            try
            {
                // The version is checked first, so proxy settings are read only for standalone
                // installations.
                if (generalSettings.GetApplicationInfo().VersionType == WebMonVersionType.Standalone)
                {
                    // get the proxy settings
                    ProxySettingsData proxySettingsData = proxySettings.GetProxySettings();

                    // check if the authentication is enabled
                    if (proxySettingsData.AuthenticationEnabled)
                    {
                        isActive = false;
                    }
                }
                else
                {
                    isActive = false;
                }
            }
            catch (Exception e)
            {
                // Unlike the other alerts, the exception is only traced and not rethrown. isActive
                // is cleared only after a successful read, so any failure returns true and the
                // alert is reported active.
                Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Failed to retrieve proxy information, Exception: {0}", e);
            }

            return isActive;
        }
    }

}
