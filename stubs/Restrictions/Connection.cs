// Stand-in for the customer's restrictions client that VaultTools.Restrictions loads from Restrictions.dll.
using System.Collections.Generic;
using System.Linq;
using Ixsato.EVVETIA.Common4VLT;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;

namespace Restrictions
{
    /// <summary>One entity's answer; the property names match Forms.ResultItem.</summary>
    public class RestrictionItem
    {
        public string EntitityName { get; set; }
        public string ResultMessage { get; set; }
        public Enums.Result ResultState { get; set; }
    }

    public class Connection
    {
        readonly Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection _vltCn;

        public Connection(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vltCn) { _vltCn = vltCn; }

        /// <summary>An entity that the server holds (a file checked out to another user, a locked change order) may not change its status.</summary>
        public List<RestrictionItem> CIStatusRestricted(List<IEntity> entities) => entities.Select(e => Restriction(e) is string msg
            ? new RestrictionItem { EntitityName = e.EntityName, ResultMessage = msg, ResultState = Enums.Result.Error }
            : new RestrictionItem { EntitityName = e.EntityName, ResultMessage = "OK" }).ToList();

        string Restriction(IEntity e)
        {
            var ws = _vltCn.WebServiceManager;
            switch (e.EntityClass.ServerId)
            {
                case "FILE":
                    var file = ws.DocumentService.GetLatestFilesByMasterIds(new[] { e.EntityMasterId })[0];
                    return file.CheckedOut && file.CkOutUserId != _vltCn.UserID ? e.EntityName + " is checked out to another user" : null;
                case "CO":
                    return ws.ChangeOrderService.GetChangeOrdersByIds(new[] { e.EntityMasterId })[0].Locked ? e.EntityName + " is locked" : null;
                default:
                    return null;
            }
        }
    }
}
