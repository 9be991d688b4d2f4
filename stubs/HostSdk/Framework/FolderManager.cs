// Stand-in for the SDK framework's folder manager of a Connection.
using System.Collections.Generic;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;

namespace Autodesk.DataManagement.Client.Framework.Vault.Folders
{
    public class FolderManager
    {
        readonly Connection _connection;

        internal FolderManager(Connection connection) { _connection = connection; }

        public Folder RootFolder => new Folder(_connection, _connection.WebServiceManager.DocumentService.GetFolderRoot());

        /// <summary>Checks a folder name; the suggestion is the name without what it cannot hold.</summary>
        public ValidateNameErrorCode ValidateFolderName(string folderName, out string suggestion)
        {
            suggestion = new string((folderName ?? "").Where(c => !Invalid(c)).ToArray()).Trim().TrimEnd('.');
            if (string.IsNullOrWhiteSpace(folderName)) return ValidateNameErrorCode.EmptyName;
            if (folderName.Any(Invalid)) return ValidateNameErrorCode.InvalidCharacters;
            if (folderName != folderName.Trim() || folderName.EndsWith(".")) return ValidateNameErrorCode.InvalidSpacesOrDots;
            return ValidateNameErrorCode.NoError;
        }

        static bool Invalid(char c) => c < ' ' || "\\/:*?\"<>|".IndexOf(c) >= 0;

        /// <summary>Creates each missing folder of each path; returns each path's folder.</summary>
        public Dictionary<FolderPathAbsolute, Folder> EnsureFolderPathsExist(IEnumerable<FolderPathAbsolute> folderPaths, EntityCategory category)
        {
            // The category argument is never read in this stub, so new folders get no category,
            // whereas the SDK applies the given category to the folders it creates.
            var docSvc = _connection.WebServiceManager.DocumentService;
            var result = new Dictionary<FolderPathAbsolute, Folder>();
            foreach (FolderPathAbsolute path in folderPaths)
            {
                var folder = docSvc.GetFolderRoot();
                foreach (string name in path.FullPath.Split('/').Skip(1).Where(n => n.Length > 0))
                {
                    var child = docSvc.GetFoldersByParentId(folder.Id, false)?.FirstOrDefault(f => string.Equals(f.Name, name, System.StringComparison.OrdinalIgnoreCase));
                    folder = child ?? docSvc.AddFolder(name, folder.Id, folder.IsLib);
                }
                result[path] = new Folder(_connection, folder);
            }
            return result;
        }
    }
}
