// Stand-in for the PDM client's extensibility types: the application, command events and selections.
namespace Autodesk.Connectivity.Explorer.Extensibility { public interface IApplication { } public class CommandItemEventArgs : System.EventArgs { } }
