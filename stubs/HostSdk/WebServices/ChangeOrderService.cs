// Stand-in for the SDK's ChangeOrderService: change orders, workflows and routings.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class ChangeOrderService
    {
        readonly VaultServer _server;
        internal ChangeOrderService(VaultServer server) { _server = server; }

        /// <summary>
        /// The title, description, deadline and links are dropped here; the real service records
        /// them on the change order.
        /// </summary>
        public ChangeOrder AddChangeOrder(long routingId, string number, string title, string descr, DateTime approveDeadline, params object[] links)
        {
            if (!_server.Routings.Any(r => r.Id == routingId)) throw VaultServer.Error("No routing " + routingId + ".");
            if (string.IsNullOrWhiteSpace(number) || _server.ChangeOrders.Any(c => c.Num == number)) throw VaultServer.Error("The change order number '" + number + "' is empty or in use.");
            var co = new ChangeOrder { Id = _server.NewId(), Num = number };
            _server.ChangeOrders.Add(co);
            return co;
        }

        public ChangeOrder EditChangeOrder(long changeOrderId)
        {
            var co = GetChangeOrdersByIds(new[] { changeOrderId })[0];
            return co.Locked ? throw VaultServer.Error("The change order " + co.Num + " is locked.") : co;
        }

        public ChangeOrder GetChangeOrderByNumber(string number) =>
            _server.ChangeOrders.FirstOrDefault(c => c.Num == number) ?? throw VaultServer.Error("No change order " + number + ".");

        public ChangeOrder[] GetChangeOrdersByIds(long[] changeOrderIds) =>
            changeOrderIds.Select(id => _server.ChangeOrders.FirstOrDefault(c => c.Id == id) ?? throw VaultServer.Error("No change order with id " + id + ".")).ToArray();

        /// <summary>The scheme's name and the next free counter of the numbers made from it.</summary>
        public string GetChangeOrderNumberBySchemeId(long schemeId)
        {
            // FieldArray is unused here, so name ECO with two ECO- numbers stored gives ECO-0003;
            // the real server builds the number from the scheme's fields.
            var scheme = _server.NumberingSchemes.FirstOrDefault(s => s.SchmID == schemeId) ?? throw VaultServer.Error("No numbering scheme " + schemeId + ".");
            return scheme.Name + "-" + (_server.ChangeOrders.Count(c => c.Num.StartsWith(scheme.Name + "-")) + 1).ToString("0000");
        }

        /// <summary>Every stored workflow counts as active.</summary>
        public Workflow[] GetAllActiveWorkflows() => _server.Workflows.ToArray();
        public Workflow GetDefaultWorkflow() => _server.Workflows.FirstOrDefault(w => w.IsDflt) ?? throw VaultServer.Error("No default workflow.");
        public WorkflowInfo GetWorkflowInfo(long workflowId) => new WorkflowInfo { Workflow = _server.Workflows.First(w => w.Id == workflowId), Routings = GetRoutingsByWorkflowId(workflowId) };
        public Routing[] GetRoutingsByWorkflowId(long workflowId) => _server.Routings.Where(r => r.WorkflowId == workflowId).ToArray();
    }
}
