// Stand-in for a client command's event arguments: its context, the application and the selected entities.
using System;
using System.Collections.Generic;

namespace Autodesk.Connectivity.Explorer.Extensibility
{
    public class CommandItemEventArgs : EventArgs
    {
        public CommandItemEventArgs(ICommandContext context) { Context = context; }
        public ICommandContext Context { get; }
    }

    public interface ICommandContext
    {
        IApplication Application { get; }
        IEnumerable<ISelection> CurrentSelectionSet { get; }
    }

    public interface ISelection
    {
        long Id { get; }
        string Label { get; }
        SelectionTypeId TypeId { get; }
    }

    public enum SelectionTypeId { File, FileVersion, Folder, Item, ChangeOrder, CustomObject }
}
