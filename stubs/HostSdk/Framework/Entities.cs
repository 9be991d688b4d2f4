// Stand-in for the SDK framework's entity wrappers around the server's data classes.
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Ws = Autodesk.Connectivity.WebServices;

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities
{
    public interface IEntity
    {
        EntityClass EntityClass { get; }
        long EntityIterationId { get; }
        long EntityMasterId { get; }
        string EntityName { get; }
    }

    /// <summary>An entity class by its server id (FLDR, FILE, ITEM, CO, CUSTENT, ...).</summary>
    public class EntityClass
    {
        public EntityClass(string serverId) { ServerId = serverId; }
        public string ServerId { get; }
    }

    public class EntityCategory
    {
        public long ID { get; internal set; }
        public string Name { get; internal set; }
        public string Description { get; set; }
        public bool IsDefault { get; internal set; }
        public EntityClass AssociatedEntityClass { get; internal set; }
    }

    public class EntityCategoryList : System.Collections.Generic.List<EntityCategory> { }

    public abstract class Entity : IEntity
    {
        protected Entity(Connection connection, string classId) { VaultConnection = connection; EntityClass = new EntityClass(classId); }
        public Connection VaultConnection { get; }
        public EntityClass EntityClass { get; }
        public long EntityIterationId { get; protected set; }
        public long EntityMasterId { get; protected set; }
        public string EntityName { get; protected set; }
        public EntityCategory Category { get; protected set; }

        protected void SetCategory(Ws.CatInfo cat)
        {
            if (cat != null) Category = new EntityCategory { ID = cat.CatId, Name = cat.CatName, AssociatedEntityClass = EntityClass };
        }
    }

    public class Folder : Entity
    {
        public Folder(Connection connection, Ws.Folder folder) : base(connection, "FLDR")
        {
            Id = EntityIterationId = EntityMasterId = folder.Id;
            EntityName = folder.Name;
            FullName = folder.FullName;
            SetCategory(folder.Cat);
        }

        public long Id { get; }
        public string FullName { get; }
    }

    public class FileIteration : Entity
    {
        public FileIteration(Connection connection, Ws.File file) : base(connection, "FILE")
        {
            EntityIterationId = file.Id;
            EntityMasterId = file.MasterId;
            EntityName = file.Name;
            IsCheckedOut = file.CheckedOut;
            CheckedOutUserId = file.CkOutUserId;
            SetCategory(file.Cat);
        }

        public bool IsCheckedOut { get; }
        public long CheckedOutUserId { get; }
    }

    public class ItemRevision : Entity
    {
        public ItemRevision(Connection connection, Ws.Item item) : base(connection, "ITEM")
        {
            EntityIterationId = item.Id;
            EntityMasterId = item.MasterId;
            EntityName = item.ItemNum;
            SetCategory(item.Cat);
        }
    }

    public class ChangeOrder : Entity
    {
        public ChangeOrder(Connection connection, Ws.ChangeOrder changeOrder) : base(connection, "CO")
        {
            EntityIterationId = EntityMasterId = changeOrder.Id;
            EntityName = changeOrder.Num;
        }
    }

    public class CustomObject : Entity
    {
        public CustomObject(Connection connection, Ws.CustEnt custEnt) : base(connection, "CUSTENT")
        {
            EntityIterationId = EntityMasterId = custEnt.Id;
            EntityName = custEnt.Name;
            SetCategory(custEnt.Cat);
        }
    }
}
