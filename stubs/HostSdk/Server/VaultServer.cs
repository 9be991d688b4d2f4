// Stand-in for the PDM server: the in-memory state that every service, manager clone and connection on it shares.
using System;
using System.Collections.Generic;
using Autodesk.Connectivity.WebServices;

namespace Autodesk.Connectivity.WebServicesTools
{
    public class VaultServer
    {
        long _lastId;

        public VaultServer()
        {
            Folders.Add(new Folder { Id = NewId(), Name = "$", FullName = "$", ParId = -1, CreateDate = DateTime.Now });
            LoggedInUser = new User { Id = NewId(), Name = "Administrator", IsActive = true };
            Users.Add(LoggedInUser);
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

        internal void Check()
        {
            if (!IsReachable) throw Error("300", "The server session has ended.");
        }

        /// <summary>A server error; its code sits in Data["ErrorCode"].</summary>
        internal static Exception Error(string code, string message) => new Exception(message) { Data = { ["ErrorCode"] = code } };
    }
}
