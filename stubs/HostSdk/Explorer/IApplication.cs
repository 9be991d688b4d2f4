// Stand-in for the client application that hosts a plug-in.
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

namespace Autodesk.Connectivity.Explorer.Extensibility
{
    public interface IApplication
    {
        Connection Connection { get; }
    }
}
