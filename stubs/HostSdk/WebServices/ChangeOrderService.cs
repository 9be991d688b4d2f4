// Stand-in for the SDK's ChangeOrderService: change orders, workflows and routings.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class ChangeOrderService
    {
        readonly VaultServer _server;
        internal ChangeOrderService(VaultServer server) { _server = server; }

        public ChangeOrder AddChangeOrder(long routingId, string number, string title, string descr, DateTime approveDeadline, params object[] links) => throw VaultServer.Later("change orders");
        public ChangeOrder EditChangeOrder(long changeOrderId) => throw VaultServer.Later("change orders");
        public ChangeOrder GetChangeOrderByNumber(string number) => throw VaultServer.Later("change orders");
        public ChangeOrder[] GetChangeOrdersByIds(long[] changeOrderIds) => throw VaultServer.Later("change orders");
        public string GetChangeOrderNumberBySchemeId(long schemeId) => throw VaultServer.Later("change orders");
        public Workflow[] GetAllActiveWorkflows() => throw VaultServer.Later("change orders");
        public Workflow GetDefaultWorkflow() => throw VaultServer.Later("change orders");
        public WorkflowInfo GetWorkflowInfo(long workflowId) => throw VaultServer.Later("change orders");
        public Routing[] GetRoutingsByWorkflowId(long workflowId) => throw VaultServer.Later("change orders");
    }
}
