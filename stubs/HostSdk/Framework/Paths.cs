// Stand-in for the SDK framework's path types and name checks.
namespace Autodesk.DataManagement.Client.Framework.Currency
{
    public class FolderPathAbsolute
    {
        public FolderPathAbsolute(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
        public override string ToString() => FullPath;
    }

    public class FilePathAbsolute
    {
        public FilePathAbsolute(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
        public override string ToString() => FullPath;
    }

    public enum ValidateNameErrorCode { NoError, EmptyName, InvalidCharacters, InvalidSpacesOrDots }
}
