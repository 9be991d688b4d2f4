// Stand-in for the SDK's WebServiceManager: the services of one in-memory server.
using Autodesk.Connectivity.WebServices;

namespace Autodesk.Connectivity.WebServicesTools
{
    public class WebServiceManager
    {
        /// <summary>
        /// Builds every service over the given in-memory server without signing in, whereas the
        /// SDK's manager is built from credentials and logs on to a real server.
        /// </summary>
        public WebServiceManager(VaultServer server)
        {
            StandInServer = server;
            AdminService = new AdminService(server);
            CategoryService = new CategoryService(server);
            ChangeOrderService = new ChangeOrderService(server);
            CustomEntityService = new CustomEntityService(server);
            DocumentService = new DocumentService(server);
            DocumentServiceExtensions = new DocumentServiceExtensions(server);
            FilestoreService = new FilestoreService(server);
            FilestoreVaultService = new FilestoreVaultService(server);
            InformationService = new InformationService(server);
            ItemService = new ItemService(server);
            JobService = new JobService(server);
            KnowledgeVaultService = new KnowledgeVaultService(server);
            LifeCycleService = new LifeCycleService(server);
            NumberingService = new NumberingService(server);
            PropertyService = new PropertyService(server);
            ReplicationService = new ReplicationService(server);
            SecurityService = new SecurityService(server);
        }

        public VaultServer StandInServer { get; }
        public AdminService AdminService { get; }
        public CategoryService CategoryService { get; }
        public ChangeOrderService ChangeOrderService { get; }
        public CustomEntityService CustomEntityService { get; }
        public DocumentService DocumentService { get; }
        public DocumentServiceExtensions DocumentServiceExtensions { get; }
        public FilestoreService FilestoreService { get; }
        public FilestoreVaultService FilestoreVaultService { get; }
        public InformationService InformationService { get; }
        public ItemService ItemService { get; }
        public JobService JobService { get; }
        public KnowledgeVaultService KnowledgeVaultService { get; }
        public LifeCycleService LifeCycleService { get; }
        public NumberingService NumberingService { get; }
        public PropertyService PropertyService { get; }
        public ReplicationService ReplicationService { get; }
        public SecurityService SecurityService { get; }

        public WebServiceManager Clone() => new WebServiceManager(StandInServer);
    }
}
