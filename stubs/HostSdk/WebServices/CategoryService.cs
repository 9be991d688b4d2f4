// Stand-in for the SDK's CategoryService: categories and their behaviour configurations.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class CategoryService
    {
        readonly VaultServer _server;
        internal CategoryService(VaultServer server) { _server = server; }

        public Cat[] GetCategoriesByEntityClassId(string entityClassId, bool activeOnly) =>
            _server.Categories.Where(c => c.AssociatedEntityClass.ServerId == entityClassId).Select(c => new Cat { Id = c.ID, Name = c.Name }).ToArray();

        /// <summary>Each category of the class (all for null) with the ids that it holds under the named behaviours.</summary>
        public CatCfg[] GetCategoryConfigurationsByBehaviorNames(string entityClassId, bool activeOnly, string[] behaviorNames) =>
            _server.Categories.Where(c => entityClassId == null || c.AssociatedEntityClass.ServerId == entityClassId).Select(c => new CatCfg
            {
                Cat = new Cat { Id = c.ID, Name = c.Name },
                BhvCfgArray = behaviorNames.Select(n => new BhvCfg { BhvArray = _server.CategoryBehaviors[c.ID].TryGetValue(n, out var ids) ? ids.Select(id => new Bhv { Id = id }).ToArray() : null }).ToArray(),
            }).ToArray();
    }
}
