// The library's start: a plug-in's view of a PDM server. It creates the host stand-in's server, opens a
// Connection on it as the library's callers hold one, and calls the library.
using System;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Ixsato.EVVETIA.Common4VLT;

static class Program
{
    static int Main()
    {
        var server = new VaultServer { Name = "localhost", Vault = "Vault" };
        var connection = new Connection(new WebServiceManager(server), server.Vault, server.LoggedInUserId, server.Name, AuthenticationFlags.ReadOnly);
        Console.WriteLine($"Connected to {connection.Server}/{connection.Vault} as {connection.UserName}: {connection.IsConnected}");

        var created = FolderMaster.FolderAvailable(connection, "$/Projects/P-1001/Drawings");
        Console.WriteLine($"FolderAvailable created {created.FullName} (id {created.Id})");

        bool found = FolderMaster.FolderExists(connection.WebServiceManager.DocumentService, "$/Projects/P-1001/Drawings", out var folder);
        Console.WriteLine($"FolderExists found it: {found}, {folder?.FullName} (id {folder?.Id})");
        return found && folder.Id == created.Id ? 0 : 1;
    }
}
