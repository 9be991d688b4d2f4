// Stand-in for the PDM server: the in-memory state that every service, manager clone and connection on it shares.
using System;
using System.Collections.Generic;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Library;

namespace Autodesk.Connectivity.WebServicesTools
{
    public partial class VaultServer
    {
        long _lastId;

        public VaultServer()
        {
            Folders.Add(new Folder { Id = NewId(), Name = "$", FullName = "$", ParId = -1, CreateDate = DateTime.Now });
            LoggedInUser = new User { Id = NewId(), Name = "Administrator" };
            Users.Add(LoggedInUser);
            AddSystemPropertyDefinitions();
        }

        public string Name { get; set; } = "localhost";
        public string Vault { get; set; } = "Vault";
        public bool IsReachable { get; set; } = true;
        public User LoggedInUser { get; set; }
        public long LoggedInUserId => LoggedInUser.Id;
        public string LoggedInUserName => LoggedInUser.Name;
        public List<Folder> Folders { get; } = new List<Folder>();
        public List<User> Users { get; } = new List<User>();

        /// <summary>A new id for an entity stored on this server (seeds use it too).</summary>
        public long NewId() => ++_lastId;

        internal string Url(string service) => "http://" + Name + "/" + Vault + "/" + service;

        internal void Check()
        {
            if (!IsReachable) throw Error("The server session has ended.");
        }

        /// <summary>A server error; a code that callers tell apart sits in Data["ErrorCode"].</summary>
        internal static Exception Error(string message, string code = null) => new Exception(message) { Data = { ["ErrorCode"] = code } };

        /// <summary>A refusal for a restriction on the named entity, carried in Data["Restrictions"].</summary>
        internal static Exception Restricted(string message, string restrictionCode, string entityName) =>
            new Exception(message) { Data = { ["Restrictions"] = new List<Restriction> { new Restriction { RestrictionCode = restrictionCode, Params = { entityName } } } } };
    }
}
