// Stand-in helper: the error of a member whose area issue has not landed yet.
using System;

namespace Autodesk.DataManagement.Client.Framework
{
    internal static class Areas
    {
        static Exception Pending(string area) => new NotSupportedException(area + ": stand-in arrives with the " + area + " issue");
        internal static Exception Items => Pending("items/change orders/custom entities");
        internal static Exception Properties => Pending("properties/conditions");
    }
}
