// Stand-in for the SDK's AdminService: users, groups and permissions of the server.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class AdminService
    {
        readonly VaultServer _server;
        internal AdminService(VaultServer server) { _server = server; }

        public User[] GetAllUsers() { _server.Check(); return _server.Users.ToArray(); }
        public Group[] GetAllGroups() { _server.Check(); return _server.GroupInfos.Select(g => g.Group).ToArray(); }
        public Group GetGroupByName(string groupName) => GetAllGroups().FirstOrDefault(g => string.Equals(g.Name, groupName, StringComparison.OrdinalIgnoreCase));
        public GroupInfo GetGroupInfoByGroupId(long groupId) => GetGroupInfosByGroupIds(new[] { groupId })[0];

        public GroupInfo[] GetGroupInfosByGroupIds(long[] groupIds)
        {
            _server.Check();
            return groupIds.Select(id => _server.GroupInfos.FirstOrDefault(g => g.Group.Id == id) ?? throw VaultServer.Error("No group with id " + id + ".")).ToArray();
        }

        /// <summary>The permissions that the user's roles grant.</summary>
        public Permis[] GetPermissionsByUserId(long userId)
        {
            _server.Check();
            if (!_server.Users.Any(u => u.Id == userId)) throw VaultServer.Error("No user with id " + userId + ".");
            _server.UserRoles.TryGetValue(userId, out string[] roles);
            return (roles ?? new string[0]).SelectMany(r => _server.Roles.TryGetValue(r, out long[] ids) ? ids : new long[0])
                .Distinct().Select(id => new Permis { Id = id }).ToArray();
        }

        public SessionInfo Session => new SessionInfo { User = _server.LoggedInUser };
    }
}
