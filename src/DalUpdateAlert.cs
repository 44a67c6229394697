/*
 * Reports an alert as active while the data importer has any job pending. MEF creates one shared
 * instance and supplies the importer through the constructor. Any failure while asking the
 * importer is traced as a warning and rethrown to the caller.
 */
using System;
using WebMon.Common.Data;
using WebMon.Common.Interfaces;

using System.ComponentModel.Composition;
namespace WebMon.StartUpTaskAlerter
{
    [Export(typeof(IAutomaticStartUpTaskAlert))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DalUpdateAlert : IAutomaticStartUpTaskAlert
    {
        private IDataImporter dataImporter { get; set; }

        public string ID
        {
            get { return "5"; }
        }

        public bool IsInactiveStatePermanent
        {
            get { return false; }
        }

        [ImportingConstructor]
        public DalUpdateAlert(IDataImporter dataImporter)
        {
            this.dataImporter = dataImporter;
        }

        public bool CheckIfActive()
        {
            // Starts true, but only the importer's answer is ever returned.
            bool isActive = true;
            try
            {
                isActive = dataImporter.IsAnyJobPending();      
            }
            catch (Exception e)
            {
                Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "DalUpdateAlert failed to detected the data importer, {0}", e);
                throw;
            }
            return isActive;
        }
    }
}
