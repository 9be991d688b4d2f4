// Stand-in for the PDM server's administration state: workgroup, products, groups, roles, permissions and options.
using System;
using System.Collections.Generic;
using Autodesk.Connectivity.WebServices;

namespace Autodesk.Connectivity.WebServicesTools
{
    public partial class VaultServer
    {
        public Wkgrp Workgroup { get; set; }
        public List<Product> Products { get; } = new List<Product>();
        /// <summary>Each group with its member users and member groups.</summary>
        public List<GroupInfo> GroupInfos { get; } = new List<GroupInfo>();
        /// <summary>Role name to the permission ids it grants.</summary>
        public Dictionary<string, long[]> Roles { get; } = new Dictionary<string, long[]>(StringComparer.OrdinalIgnoreCase);
        /// <summary>User id to the names of the roles the user holds.</summary>
        public Dictionary<long, string[]> UserRoles { get; } = new Dictionary<long, string[]>();
        public Dictionary<string, string> SystemOptions { get; } = new Dictionary<string, string>();
        public Dictionary<string, string> VaultOptions { get; } = new Dictionary<string, string>();

        /// <summary>Ends every open session: connections made before stop being connected.</summary>
        public void EndSessions() => Session++;

        internal int Session { get; private set; }

        internal static void SetOption(Dictionary<string, string> options, string name, string value)
        {
            if (value == null) options.Remove(name);
            else options[name] = value;
        }
    }
}
