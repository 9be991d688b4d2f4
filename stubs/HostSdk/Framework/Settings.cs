// Stand-in for the SDK framework's settings and results of its manager calls.
using System.Collections.Generic;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;

namespace Autodesk.DataManagement.Client.Framework.Vault.Settings
{
    public class AcquireFilesSettings
    {
        public enum AcquisitionOption { Checkout }

        /// <summary>
        /// Both arguments are ignored here; the SDK keeps them.
        /// </summary>
        public AcquireFilesSettings(Connection connection, bool cancellable) { }

        public AcquisitionOption DefaultAcquisitionOption { get; set; }
        internal List<FileIteration> Files { get; } = new List<FileIteration>();

        /// <summary>
        /// The option is dropped here; the SDK keeps it per file.
        /// </summary>
        public void AddFileToAcquire(FileIteration file, AcquisitionOption option) => Files.Add(file);
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Settings
{
    public class PropertyValueSettings { }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Results
{
    public class FileAcquisitionResult
    {
        public FileIteration NewFileIteration { get; internal set; }
    }

    public class AcquireFilesResults
    {
        public bool IsCancelled { get; internal set; }
        public List<FileAcquisitionResult> FileResults { get; } = new List<FileAcquisitionResult>();
    }
}
