/*
 * Raises the outdated agents alert while at least one agent flagged as outdated has sent a request
 * within the last day. It asks the agents manager for every agent and then scans them. Errors are
 * traced and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using WebMon.Common.Interfaces;
using WebMon.Common.Data;

namespace WebMon.StartUpTaskAlerter
{
    [Export(typeof(IAutomaticStartUpTaskAlert))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class OutdatedAgentsAlert : IAutomaticStartUpTaskAlert
    {
        private IAgentsInfoManager agentsInfo;

        public string ID
        {
            get { return "7"; }
        }

        public bool IsInactiveStatePermanent
        {
            get { return false; }
        }

        [ImportingConstructor]
        public OutdatedAgentsAlert(IAgentsInfoManager agentsInfo)
        {
            this.agentsInfo = agentsInfo;
        }

        public bool CheckIfActive()
        {
            bool isActive = true;
            try
            {
                // A page starting at record 0 with Int32.MaxValue records requests all agents in
                // one call, with an empty filter and default sort.
                IEnumerable<AgentInfo> agentInfos = this.agentsInfo.GetAgentsInfo(new AgentInfoColumnFilter(), new PageInfo() { RecordCount = Int32.MaxValue, StartRecord = 0 }, new SortInfo());
                // An outdated agent last heard from 30 hours ago does not count; one seen 2 hours
                // ago does.
                bool foundActiveOutdatedAgent = agentInfos.Any(agentInfo => agentInfo.Outdated && agentInfo.LastRequest > DateTime.Now.AddDays(-1));

                if (!foundActiveOutdatedAgent)
                {
                    isActive = false;
                }
            }
            catch (Exception e)
            {
                Log.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "OutdatedAgentsAlert failed to detected outdated agents, {0}", e);
                throw;
            }

            return isActive;
        }
    }
}
