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
        public Connection(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vltCn) { }

        /// <summary>An entity whose name marks it as locked may not change its status.</summary>
        public List<RestrictionItem> CIStatusRestricted(List<IEntity> entities) => entities.Select(e => e.EntityName.ToLower().Contains("locked")
            ? new RestrictionItem { EntitityName = e.EntityName, ResultMessage = e.EntityClass.ServerId + " " + e.EntityMasterId + " is locked", ResultState = Enums.Result.Error }
            : new RestrictionItem { EntitityName = e.EntityName, ResultMessage = "OK" }).ToList();
    }
}
