// The library's start: a plug-in's view of a PDM server. It creates the host stand-in's server, opens a
// Connection on it as the library's callers hold one, and calls the library.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Ixsato.EVVETIA.Common4VLT;

static class Program
{
    static int Main()
    {
        // VaultServer holds the folders, files, categories, numbering schemes and job queue in
        // memory. Its Name and Vault are passed to the Connection as its server and vault names.
        var server = new VaultServer { Name = "localhost", Vault = "Vault" };
        // The Connection records the server's session when it is built. IsConnected stays true
        // only while the server is reachable and that session number is unchanged.
        var connection = new Connection(new WebServiceManager(server), server.Vault, server.LoggedInUserId, server.Name, AuthenticationFlags.ReadOnly);
        Console.WriteLine($"Connected to {connection.Server}/{connection.Vault} as {connection.UserName}: {connection.IsConnected}");

        // The returned folder's Id is compared at the end with what FolderExists finds for the
        // same path, so both calls must resolve to the one folder.
        var created = FolderMaster.FolderAvailable(connection, "$/Projects/P-1001/Drawings");
        Console.WriteLine($"FolderAvailable created {created.FullName} (id {created.Id})");

        bool found = FolderMaster.FolderExists(connection.WebServiceManager.DocumentService, "$/Projects/P-1001/Drawings", out var folder);
        Console.WriteLine($"FolderExists found it: {found}, {folder?.FullName} (id {folder?.Id})");

        // target starts as the created folder's full name and is passed by ref. err is also passed
        // by ref and is printed straight after the result, so it shows only if the upload set it.
        string local = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "readme.txt"), target = created.FullName, err = null;
        System.IO.File.WriteAllText(local, "Hello from the example");
        bool uploaded = FileMaster.FileUploadedIntoAdmsFolder(connection, local, ref target, null, DateTime.MinValue, "example", FileClassification.None, false, ref err);
        // The uploaded file is looked up at target plus "/readme.txt", so target must name the
        // folder the file landed in. [0] takes the single result for the single path.
        var vaultFile = connection.WebServiceManager.DocumentService.FindLatestFilesByPaths(new[] { target + "/readme.txt" })[0];
        // The contents come back through a download ticket for the file's id. Decoding them as
        // ASCII fits the plain ASCII text written above.
        string back = System.Text.Encoding.ASCII.GetString(FileMaster.DownloadFileContents(connection, connection.WebServiceManager.DocumentService.GetDownloadTicketsByFileIds(new[] { vaultFile.Id })[0]));
        Console.WriteLine($"FileUploadedIntoAdmsFolder: {uploaded}{err}, {target}/{vaultFile.Name} version {vaultFile.VerNum} reads back: {back}");

        server.AddCategory("ITEM", "Part", true);
        // The ITEM category and this default free-text scheme are set up before CreateItem runs.
        // The scheme name holds "EVVETIA", which lower-cased equals EVVETIAStatic.ItemNumSchema.
        server.NumberingSchemes.Add(new NumSchm { SchmID = server.NewId(), Name = "EVVETIA free text", EntClassId = "ITEM", IsDflt = true, FieldArray = new[] { new NumSchmField { FieldTyp = FieldType.FreeText } } });
        var item = new ItemMaster(connection).CreateItem(new ItemPropertyData("P-1001") { Title = "Bracket" });
        Console.WriteLine($"CreateItem created item {item.ItemNum} ({item.Title}, category {item.Cat.CatName})");

        // The job type text comes from the Publish enum value. The one parameter set is built from
        // a framework Folder that wraps the created folder.
        var job = new Job(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.Publish), new JobParams(new Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder(connection, created)), "Publish " + created.FullName);
        JobMaster.CreateJob(connection.WebServiceManager.JobService, job);
        foreach (var queued in server.JobQueue)
            Console.WriteLine($"Job queue: {queued.Id} {queued.JobType} '{queued.Description}' priority {queued.Priority} ({string.Join(", ", queued.ParamArray.Select(p => p.Name + "=" + p.Val))})");

        // Exit code 0 needs all five checks: the folder is found with the created Id, the download
        // reads back the written text, the item number is P-1001, and exactly one job is queued.
        // Anything else gives 1.
        return found && folder.Id == created.Id && back == "Hello from the example" && item.ItemNum == "P-1001" && server.JobQueue.Count == 1 ? 0 : 1;
    }
}
