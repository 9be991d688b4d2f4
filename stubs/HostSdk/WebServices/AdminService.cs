// Stand-in for the SDK's AdminService: users, groups and permissions of the server.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class AdminService
    {
        readonly VaultServer _server;
        internal AdminService(VaultServer server) { _server = server; }

        public User[] GetAllUsers() => throw VaultServer.Later("administration");
        public Group[] GetAllGroups() => throw VaultServer.Later("administration");
        public Group GetGroupByName(string groupName) => throw VaultServer.Later("administration");
        public GroupInfo GetGroupInfoByGroupId(long groupId) => throw VaultServer.Later("administration");
        public GroupInfo[] GetGroupInfosByGroupIds(long[] groupIds) => throw VaultServer.Later("administration");
        public Permis[] GetPermissionsByUserId(long userId) => throw VaultServer.Later("permissions");
        public SessionInfo Session => new SessionInfo { User = _server.LoggedInUser };
    }
}
