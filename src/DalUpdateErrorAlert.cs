/*
 * Decides whether the DAL update error alert should show, based on the DAL update status held in
 * general settings and, in one case, on the data importer's pending jobs. MEF builds one shared
 * instance and injects both services. Errors while reading them are traced as warnings and
 * rethrown, and the inactive state is never reported as permanent.
 */
using System;
using System.Diagnostics;
using WebMon.Common.Interfaces;
using System.ComponentModel.Composition;
using WebMon.Common.Data;

namespace WebMon.StartUpTaskAlerter
{
    [Export(typeof(IAutomaticStartUpTaskAlert))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DalUpdateErrorAlert : IAutomaticStartUpTaskAlert
    {
        // The general settings
        private IGeneralSettings generalSettings;
        
        // For getting pending jobs
        private IDataImporter dataImporter;
         
        private bool isActive;

        public string ID
        {
            get { return "6"; }
        }

        public bool IsInactiveStatePermanent
        {
            get { return false; }
        }

        [ImportingConstructor]
        public DalUpdateErrorAlert(IGeneralSettings generalSettings, IDataImporter dataImporter )
        {
            // Set General Settings & data importer
            this.generalSettings = generalSettings; 
            this.dataImporter = dataImporter; 

            Log.Trace.TraceEvent(TraceEventType.Information,0,"Dal update error alert is registering to general settings event for dal update error notification");
        }

        public bool CheckIfActive()
        {
            bool isActive = false;
            try
            {
                // If the dal update error 
                if ( this.generalSettings.GetDalUpdateStatus() == DataImporterStatusType.DalUpdateError
                   || ( this.generalSettings.GetDalUpdateStatus() == DataImporterStatusType.DalUpdatedNotTriggered 
                        && !this.dataImporter.IsAnyJobPending() ) )
                {
                    // Reached when the status is DalUpdateError, or when it is
                    // DalUpdatedNotTriggered and no job is pending. For example,
                    // DalUpdatedNotTriggered with one job pending gives false, and the same status
                    // with no jobs gives true. Because || and && short-circuit, the importer is
                    // queried only when the status is not DalUpdateError.
                    isActive = true;
                }
                Log.Trace.TraceEvent(TraceEventType.Information, 0, "Dal Update Error Alert status is: " + (isActive ? "activ" : "not active"));
            }
            catch (Exception x)
            {
                Log.Trace.TraceEvent(TraceEventType.Warning, 0, "DalUpdateErrorAlert failed to detect the general settings interface, {0}", x);
                throw x;
            }

            return isActive;
        }
        
        /// <summary>
        /// Called when the dal update error occurs
        /// </summary>
        public void DalUpdateErrorOccurred()
        {
            // Only traces the notification; it does not change what CheckIfActive returns.
            Log.Trace.TraceEvent(TraceEventType.Information, 0, "Dal Update error alert received notification that an error occurred");
        }
    }
}
