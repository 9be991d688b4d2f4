// Stand-in for the SDK's CategoryService: categories and their behaviour configurations.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class CategoryService
    {
        readonly VaultServer _server;
        internal CategoryService(VaultServer server) { _server = server; }

        public Cat[] GetCategoriesByEntityClassId(string entityClassId, bool activeOnly) => throw VaultServer.Later("items");
        public CatCfg[] GetCategoryConfigurationsByBehaviorNames(string entityClassId, bool activeOnly, string[] behaviorNames) => throw VaultServer.Later("properties");
    }
}
