/*
 * Stores the dismissed state of start up task alerts in an XML file under the application path and
 * exposes it as a shared MEF service. Every operation deserializes the whole list from the file.
 * The enable and dismiss operations change the flag and serialize the list back, all under one
 * lock, so concurrent calls on this instance do not interleave their reads and writes. The file
 * path is computed on first use from the application info in general settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using WebMon.Common.Interfaces;
using System.IO;
using WebMon.Common.Data;
using WebMon.Common.Utils;

namespace WebMon.StartUpTaskAlerter
{
    [Export(typeof(IStartUpTaskAlertSettings))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class StartUpTaskAlertSettings : IStartUpTaskAlertSettings
    {
        /// <summary>
        /// Defaults to a data contract serializer; the second constructor replaces it with a
        /// supplied serializer.
        /// </summary>
        private ISerializer<TaskAlerts> TaskAlertListSerializer = new DataContractSerializerUtility<TaskAlerts>();

        private IGeneralSettings generalSettings;

        private String taskAlertListXmlPath;

        /// <summary>
        /// Guards each deserialize and each read-modify-write of the file. It belongs to this
        /// instance, so it does not coordinate other processes or instances.
        /// </summary>
        private object serializationLock = new object();

        [ImportingConstructor]
        public StartUpTaskAlertSettings(IGeneralSettings generalSettings)
        {
            try
            {
                this.generalSettings = generalSettings;
            }
            catch (Exception e)
            {
                Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Failed to initialize StartUpTaskAlertSettings {0}", e);
                throw e; 
            }
        }

        /// <summary>
        /// Test Constructor
        /// </summary>
        public StartUpTaskAlertSettings(ISerializer<TaskAlerts> serializer, IGeneralSettings generalSettings)
        {
            this.TaskAlertListSerializer = serializer;
            this.generalSettings = generalSettings;
        }


        /// <summary>
        /// Get the full file path of the startuptaskalerts.xml file
        /// </summary>
        public String TaskAlertListXmlPath
        {
            get
            {
                // - if the tasklistpath had not been set, set it up with the proper path
                if (this.taskAlertListXmlPath == null)
                {
                    // Computed once and cached, so a later change to the application path in
                    // settings is not picked up. Combining it with the relative file constant
                    // places the file in a Data folder below the application path.
                    this.taskAlertListXmlPath = Path.Combine(this.generalSettings.GetApplicationInfo().ApplicationPath, StartUpTaskAlertsConstants.StartUpTaskAlertsXmlFile);
                }

                return this.taskAlertListXmlPath;
            }
        }

        public IEnumerable<TaskAlert> GetStartUpTaskAlertList()
        {
            TaskAlerts startUpTaskList = null;

            lock (serializationLock)
            {
                // Only the file read is locked; the filtering below works on this private copy.
                startUpTaskList = this.TaskAlertListSerializer.Deserialize(this.TaskAlertListXmlPath);
            }

            // The query is deferred and yields the entries whose isDismissed flag is not true; an
            // empty list yields nothing.
            return from taskAlert in startUpTaskList.TaskAlertList where taskAlert.isDismissed != true select taskAlert;
        }

        /// <summary>
        /// Disable, or "Dismiss", the start up task alert with the given ID.
        /// </summary>
        /// <param name="id">The start up task alert's ID to disable</param>
        public void DisableStartupTaskAlert(String id)
        {
            lock (serializationLock)
            {
                Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Dismissing alert with id: {0}", id);

                // Reads the current file inside the lock, so the change is applied to the latest
                // state and not lost to a concurrent enable or dismiss.
                TaskAlerts startUpTaskList = this.TaskAlertListSerializer.Deserialize(this.TaskAlertListXmlPath);

                bool hasFoundItem = false;

                // Every entry is scanned, so all entries with a duplicate id are dismissed. String
                // Equals compares ordinally and case-sensitively, and each entry id must be
                // non-null.
                for (int i = 0; i < startUpTaskList.TaskAlertList.Count; ++i)
                {
                    if (startUpTaskList.TaskAlertList[i].id.Equals(id))
                    {
                        hasFoundItem = true;

                        if (startUpTaskList.TaskAlertList[i].isDismissed)
                        {
                            Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "The requested alarm, {0}, was already dismissed", startUpTaskList.TaskAlertList[i].alertName);
                        }
                        else
                        {
                            Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Start up task alert {0} is dismissed", id);
                        }

                        // Set even when the entry is already dismissed, which still causes the
                        // file to be rewritten.
                        startUpTaskList.TaskAlertList[i].isDismissed = true;
                    }
                }

                if (hasFoundItem)
                {
                    // Writes back only when a match was found; an unknown id leaves the file
                    // untouched.
                    this.TaskAlertListSerializer.Serialize(startUpTaskList, this.TaskAlertListXmlPath);
                }
                else
                {
                    Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "The requested id, {0}, could not be found", id);
                }
            }

        }

        /// <summary>
        /// Enable the start up task alert with the given ID
        /// </summary>
        public void EnableStartupTaskAlert(String id)
        {
            lock (serializationLock)
            {
                Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Enabling alert with id: {0}", id);
                
                // Follows the same steps as the dismiss path, clearing the flag instead of setting
                // it.
                TaskAlerts startUpTaskList = this.TaskAlertListSerializer.Deserialize(this.TaskAlertListXmlPath);

                bool hasFoundItem = false;

                for (int i = 0; i < startUpTaskList.TaskAlertList.Count; ++i)
                {
                    if (startUpTaskList.TaskAlertList[i].id.Equals(id))
                    {
                        hasFoundItem = true;

                        if (startUpTaskList.TaskAlertList[i].isDismissed)
                        {
                            Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Start up task alert {0} is enabled", id);
                        }
                        else
                        {
                            Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Unable to enable alert {0}, it is already enabled", id);
                        }

                        // Cleared for every matching entry, so an already enabled alert still
                        // causes a rewrite.
                        startUpTaskList.TaskAlertList[i].isDismissed = false;               
                    }
                }

                if (hasFoundItem)
                {
                    this.TaskAlertListSerializer.Serialize(startUpTaskList, this.TaskAlertListXmlPath);
                }
                else
                {
                    Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "The requested id: {0}, could not be found", id);
                }
                
                // Traced for every call, including ids that were not found.
                Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Alert type {0} enabled", id);
            }
        }
    }
}
