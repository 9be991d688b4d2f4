// Stand-in for the PDM server's client SDK: type skeleton (to be split by service).
namespace Autodesk.DataManagement.Client.Framework { class _ns { } }
namespace Autodesk.DataManagement.Client.Framework.Library { class _ns { } }
namespace Autodesk.DataManagement.Client.Framework.Currency { class _ns { } }
namespace Autodesk.DataManagement.Client.Framework.Vault { class _ns { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Results { class _ns { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Folders { class _ns { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Settings { class _ns { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Currency { class _ns { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Settings { class _ns { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections { public class Connection { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities
{
    public interface IEntity { } public class Folder { } public class FileIteration { } public class ChangeOrder { } public class EntityCategory { }
}
namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties { public class PropertyDefinition { } public enum PropertyDefinitionFilter { IncludeAll } }
