// Stand-in for the SDK's PropertyService: property definitions and values.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class PropertyService
    {
        readonly VaultServer _server;
        internal PropertyService(VaultServer server) { _server = server; }

        public PropDef[] GetPropertyDefinitionsByEntityClassId(string entityClassId) =>
            _server.PropertyDefinitions.Where(p => p.EntityClassIds.Contains(entityClassId)).Select(VaultServer.ToPropDef).ToArray();

        /// <summary>The definitions with their content-source mappings, grouped by entity class.</summary>
        public PropDefInfo[] GetPropertyDefinitionInfosByEntityClassId(string entityClassId, long[] propDefIds) =>
            (propDefIds?.Select(_server.FindPropertyDefinition) ?? _server.PropertyDefinitions.Where(p => p.EntityClassIds.Contains(entityClassId))).Select(p => new PropDefInfo
            {
                PropDef = VaultServer.ToPropDef(p),
                EntClassCtntSrcPropCfgArray = p.Mappings.List.GroupBy(m => m.EntityClassId).Select(g => new EntClassCtntSrcPropCfg
                {
                    EntClassId = g.Key,
                    CtntSrcPropDefArray = g.Select(m => new CtntSrcPropDef { CtntSrcId = m.ContentPropertyDefinition.Provider.Id, Moniker = m.ContentPropertyDefinition.Moniker, MapDirection = VaultServer.Direction(new[] { m }) }).ToArray(),
                    MapDirectionArray = g.Select(m => m.MappingDirection).ToArray(),
                }).ToArray(),
            }).ToArray();

        public PropDef[] GetPropertyDefinitionsByContentSourceIdAndMoniker(long contentSourceId, string moniker) =>
            _server.PropertyDefinitions.Where(p => p.Mappings.List.Any(m => m.ContentPropertyDefinition.Provider.Id == contentSourceId && m.ContentPropertyDefinition.Moniker == moniker))
                .Select(VaultServer.ToPropDef).ToArray();

        public PropInst[] GetProperties(string entityClassId, long[] entityIds, long[] propDefIds) =>
            GetPropertiesByEntityIds(entityClassId, entityIds).Where(p => propDefIds.Contains(p.PropDefId)).ToArray();

        public PropInst[] GetPropertiesByEntityIds(string entityClassId, long[] entityIds)
        {
            _server.Check();
            return entityIds.SelectMany(id => _server.PropertyValues.TryGetValue((entityClassId, id), out var values)
                ? values.Select(v => new PropInst { EntityId = id, PropDefId = v.Key, Val = v.Value }) : new PropInst[0]).ToArray();
        }

        /// <summary>Per entity: the definitions whose value differs from the file's mapped component property.</summary>
        public PropCompFail[] GetPropertyComplianceFailuresByEntityIds(string entityClassId, long[] entityIds, bool filterPending) =>
            entityIds.Select(id => new PropCompFail
            {
                PropEquivFailArray = new DocumentService(_server).GetComponentProperties(id, null)
                    .Where(c => c.PropDefId > 0 && !Equals(_server.GetPropertyValue(entityClassId, id, c.PropDefId), _server.FileContents[id].ComponentProperties[c.Moniker])).Select(c => c.PropDefId).ToArray(),
            }).ToArray();
    }
}
