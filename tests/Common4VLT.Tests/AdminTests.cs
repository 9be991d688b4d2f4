/*
 * Checks Common4VLT's admin helpers against an in-memory VaultServer. Each test that needs a
 * server builds its own with Server or new VaultServer, connects with TestServer.Connect, and then
 * asserts on what the helpers return or on what they wrote into the server's collections. Between
 * calls a test changes server state (roles, user roles, sessions, reachability, options, files) to
 * push a helper down another branch, so the order of steps inside a test matters. No test shares a
 * server with another.
 */
using System;
using System.Linq;
using Autodesk.Connectivity.Explorer.Extensibility;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Library;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Ixsato.EVVETIA.Common4VLT;
using Ixsato.EVVETIA.Common4VLT.Properties;
using Xunit;
using License = Ixsato.EVVETIA.Common4VLT.Utilities.License;
using Rights = Ixsato.EVVETIA.Common4VLT.SecurityMaster.AccessPermissRights;

namespace Common4VLT.Tests
{
    public class AdminTests
    {
        /// <summary>
        /// A minimal IApplication that only carries a connection, which is all that
        /// ConnMaster.TrafficLights gets from it here.
        /// </summary>
        class Explorer : IApplication { public Connection Connection { get; set; } }

        /// <summary>
        /// Builds a server with a local workgroup and an Administrator role holding permission ids
        /// 76 and 111, and gives the logged-in user the roles passed in. With no argument the user
        /// has no role at all, which the tests use to reach the non-admin paths.
        /// </summary>
        static VaultServer Server(params string[] adminRoles)
        {
            var server = new VaultServer { Workgroup = new Wkgrp { Id = 7, Label = "L", Descr = "D", DbServer = @"SRV01\INSTANCE" } };
            server.Roles["Administrator"] = new long[] { 76, 111 };
            server.UserRoles[server.LoggedInUserId] = adminRoles;
            return server;
        }

        [Fact]
        public void VaultConnectionRebuildsAnEndedConnectionAndThrowsWhenTheServerIsGone()
        {
            var server = Server();
            var cn = TestServer.Connect(server);
            var held = new VaultConnection(cn, null, 0);
            // While the session lives, Get hands back the very connection it was given.
            Assert.Same(cn, held.Get());

            // After the sessions end, the held connection is stale, so Get must log on again and
            // return a new, connected object for the same server, vault and user.
            server.EndSessions();
            var rebuilt = held.Get();
            Assert.NotSame(cn, rebuilt);
            Assert.True(rebuilt.IsConnected);
            Assert.Equal(new object[] { cn.Server, cn.Vault, cn.UserID }, new object[] { rebuilt.Server, rebuilt.Vault, rebuilt.UserID });
            // Passing the ended connection gives the rebuilt one. A live connection passed in
            // (other) comes back unchanged.
            Assert.Same(rebuilt, held.Get(cn));
            var other = TestServer.Connect(server);
            Assert.Same(other, held.Get(other));

            server.EndSessions();
            // Even with a null manager, or a fresh manager built on the server, Get still returns
            // a connected result after the sessions end.
            Assert.True(held.Get((WebServiceManager)null).IsConnected);
            server.EndSessions();
            Assert.True(held.Get(new WebServiceManager(server)).IsConnected);
            // Once the server can't be reached, the rebuild fails with a plain Exception.
            // Assert.Throws checks that exact type, not a subclass.
            server.IsReachable = false;
            server.EndSessions();
            Assert.Throws<Exception>(() => held.Get());
        }

        [Fact]
        public void TrafficLightsVerifiesTheServerAndReadsTheWorkgroup()
        {
            var server = Server();
            var app = new Explorer { Connection = TestServer.Connect(server) };
            // On a reachable server TrafficLights returns true and hands out the workgroup string.
            Assert.True(ConnMaster.TrafficLights(app, "Test", out string wkgrp, 1));
            // The workgroup parts are joined as DbServer, Descr, Id and Label: SRV01\INSTANCE + D
            // + 7 + L gives SRV01\INSTANCED7L.
            Assert.Equal(@"SRV01\INSTANCED7L", wkgrp);
            // Only the part of DbServer before the backslash is kept.
            Assert.Equal("SRV01", ConnMaster.GetDbServerName(app.Connection));

            server.IsReachable = false;
            // An unreachable server makes TrafficLights throw instead of returning false.
            Assert.Throws<Exception>(() => ConnMaster.TrafficLights(app, "Test", out wkgrp, 1));
        }

        [Fact]
        public void CentralLicenceTextIsStoredByProductAndMajorVersion()
        {
            var cn = TestServer.Connect(Server());
            var product = typeof(AdminMaster).Assembly;
            // Nothing is stored yet, so the read gives null rather than an empty string.
            Assert.Null(License.GetCentralLic(cn, product));
            License.SetCentralLic(cn, product, "licence text");
            Assert.Equal("licence text", License.GetCentralLic(cn, product));
            // Single also proves that storing the licence added exactly one system option, keyed
            // by the product assembly's name followed by V.
            Assert.StartsWith(product.GetName().Name + "V", cn.WebServiceManager.StandInServer.SystemOptions.Single().Key);
        }

        [Fact]
        public void AdminMasterReadsEditionUsersAndExceptionTexts()
        {
            var server = Server("Administrator");
            var cn = TestServer.Connect(server);
            // With no products the edition is Basic. Adding a workgroup product makes it
            // Workgroup, and adding a professional product next to it makes it Professional, so
            // the higher edition wins when both are present.
            Assert.Equal(Enums.VaultProductTypes.Basic, AdminMaster.GetVaultProduct(cn));
            server.Products.Add(new Product { IsWorkgroupEdition = true });
            Assert.Equal(Enums.VaultProductTypes.Workgroup, AdminMaster.GetVaultProduct(cn));
            server.Products.Add(new Product { IsProfessionalEdition = true });
            Assert.Equal(Enums.VaultProductTypes.Professional, AdminMaster.GetVaultProduct(cn));

            // The logged-in user is found under its own id. The id -5 matches no user, so the
            // lookup returns false and the name falls back to Gen_UnknownUser.
            Assert.True(AdminMaster.GetUserByUserId(cn, cn.UserID, out var user));
            Assert.Equal("Administrator", AdminMaster.GetUserNameByUserId(cn, user.Id));
            Assert.False(AdminMaster.GetUserByUserId(cn, -5, out user));
            Assert.Equal(Resources.Gen_UnknownUser, AdminMaster.GetUserNameByUserId(cn, -5));
            // True because Server was given the Administrator role for the logged-in user.
            Assert.True(AdminMaster.UserIsAdministrator(cn));

            var file = FileTests.Add(cn, "$/A", "a.txt");
            var docs = cn.WebServiceManager.DocumentService;
            // The first checkout succeeds. The second on the same file throws, and that server
            // error becomes the inner exception of ex.
            docs.CheckoutFile(file.Id, CheckoutFileOptions.Master, "PC", "", "", out _);
            var ex = new Exception("outer", Assert.ThrowsAny<Exception>(() => docs.CheckoutFile(file.Id, CheckoutFileOptions.Master, "PC", "", "", out _)));
            var method = typeof(AdminTests).GetMethod(nameof(AdminMasterReadsEditionUsersAndExceptionTexts));
            // The expected text starts with the test class's full name, Gen_ExceptionIn, the
            // method name, the step, a dashed line and the outer message. It also holds the inner
            // server message, followed by a restriction line naming FileCheckedOut and the file.
            string msg = AdminMaster.GetExceptionMessage(ex, "step", method);
            Assert.StartsWith("Common4VLT.Tests.AdminTests" + Resources.Gen_ExceptionIn + method.Name + "\r\nstep\r\n\r\n-----------\r\nouter", msg);
            Assert.Contains("checked out.\r\n\r\n" + Resources.GetExceptionMessage_Restrictions + ":\t\nFileCheckedOut: a.txt", msg);
            // Naming the class explicitly gives the same text as taking it from the method.
            Assert.Equal(msg, AdminMaster.GetExceptionMessage(ex, "step", method, typeof(AdminTests)));
            // Without step or method, the text starts with the exception's own message.
            // GetExceptionString ends with the full ToString of ex, stack and inner exception
            // included.
            Assert.StartsWith(ex.InnerException.Message, AdminMaster.GetExceptionMessage(ex.InnerException));
            Assert.EndsWith(ex.ToString(), AdminMaster.GetExceptionString(ex));
        }

        [Fact]
        public void GroupMembershipFollowsNestedGroups()
        {
            var server = Server();
            var me = server.LoggedInUser;
            var other = new User { Id = server.NewId(), Name = "Other" };
            server.Users.Add(other);
            // Registers a group with its direct users and child groups in server.GroupInfos and
            // returns it.
            Group Add(string name, User[] users, params Group[] groups)
            {
                var g = new Group { Id = server.NewId(), Name = name };
                server.GroupInfos.Add(new GroupInfo { Group = g, Users = users, Groups = groups });
                return g;
            }
            // Inner holds the logged-in user, Outer holds Other and Inner, and Lone holds nobody.
            // So the user belongs to Outer only through Inner.
            var inner = Add("Inner", new[] { me });
            var outer = Add("Outer", new[] { other }, inner);
            var lone = Add("Lone", new User[0]);
            var wsMgr = new WebServiceManager(server);

            // Group names match regardless of case ("outer", "OUTER"), and an unknown name gives
            // false rather than throwing.
            Assert.True(AdminMaster.UserIsMemberOfGroup(wsMgr, "outer"));
            Assert.False(AdminMaster.UserIsMemberOfGroup(wsMgr, "Lone"));
            Assert.False(AdminMaster.UserIsMemberOfGroup(wsMgr, "Missing"));
            var admin = new AdminMaster(TestServer.Connect(server));
            Assert.True(admin.UserIsMemberOfGroup("OUTER"));
            // With a user id the check is made for that user: Other is a direct member of Outer,
            // but not of Inner.
            Assert.True(admin.UserIsMemberOfGroup(outer.Id, other.Id));
            Assert.False(admin.UserIsMemberOfGroup(inner.Id, other.Id));
            Assert.False(admin.UserIsMemberOfGroup("Missing"));
            // Two users are expected: the logged-in one and Other, added above.
            Assert.Equal(2, admin.Users.Length);

            // Putting the user into Lone is not seen at first, because AdminMaster answers from
            // what it read on the earlier calls. Only after ClearCache does the new membership
            // show.
            server.GroupInfos[2] = new GroupInfo { Group = lone, Users = new[] { me } };
            Assert.False(admin.UserIsMemberOfGroup(lone.Id));
            admin.ClearCache();
            Assert.True(admin.UserIsMemberOfGroup(lone.Id));
            Assert.Equal(3, admin.Groups.Length);
        }

        [Fact]
        public void PermissionsComeFromTheUsersRoles()
        {
            var server = Server("Administrator");
            var cn = TestServer.Connect(server);
            var user = new User { Id = server.NewId(), Name = "Reader" };
            server.Users.Add(user);
            // The Reader user holds only this role, so it is expected to get FileRead from it but
            // no administrator right.
            server.Roles["Reader"] = new long[] { 3, 6 };
            server.UserRoles[user.Id] = new[] { "Reader" };

            // 111 is also in the Administrator role built by Server.
            Assert.Equal(111, PermissionMaster.GetPermissIdByEnum(PermissionMaster.Permissions.ManageSite));
            // The logged-in user has the Administrator role (76 and 111), which makes it
            // administrator and option writer but, as the next asserts show, gives it no FileRead.
            Assert.True(PermissionMaster.UserIsAdministrator(cn));
            Assert.True(PermissionMaster.UserIsVaultOptionWriter(cn));
            Assert.True(PermissionMaster.UserHasPermission(PermissionMaster.Permissions.FileRead, cn, user.Id));
            Assert.False(PermissionMaster.UserIsAdministrator(cn, user.Id));
            Assert.False(PermissionMaster.UserHasPermission(PermissionMaster.Permissions.FileRead, cn));
            // An id that matches no user throws a plain Exception rather than returning false.
            Assert.Throws<Exception>(() => PermissionMaster.UserHasPermission(PermissionMaster.Permissions.FileRead, cn, -5));
        }

        [Fact]
        public void CreateACEKeepsOnlyTheDefinedRights()
        {
            // The four rights map to permission ids 1 to 4 in argument order. Allow gives true,
            // Deny gives false, and NotDefined drops the entry, so Allow, Deny, NotDefined, Allow
            // yields 1True, 2False, 4True.
            var ace = SecurityMaster.CreateACE(9, Rights.Allow, Rights.Deny, Rights.NotDefined, Rights.Allow);
            Assert.Equal(9, ace.UserGrpId);
            Assert.Equal(new[] { "1True", "2False", "4True" }, ace.PermisArray.Select(p => p.Id + "" + p.Val));
            // With every right NotDefined the array is empty, and a single NotDefined permission
            // comes back as null.
            Assert.Empty(SecurityMaster.CreateAccessPermisArray(Rights.NotDefined, Rights.NotDefined, Rights.NotDefined, Rights.NotDefined));
            Assert.Null(SecurityMaster.CreateAccessPermis(SecurityMaster.AccessPermissTypes.Read, Rights.NotDefined));
        }

        [Fact]
        public void VaultOptionsAreReadWrittenAndSplitIntoParts()
        {
            var server = Server();
            server.Name = "vlt01";
            var cn = TestServer.Connect(server);
            var kvs = cn.WebServiceManager.KnowledgeVaultService;
            // An option that was never written gives the default.
            Assert.Equal("def", VaultOption.ReadVaultOption(kvs, "Jobs", "def"));
            // The site prefix is the server name without its port: vlt01:8080 gives vlt01.Jobs.
            Assert.Equal("vlt01.Jobs", VaultOption.GetVaultOptionNameWithSite(TestServer.Connect(new VaultServer { Name = "vlt01:8080" }), "Jobs"));
            // The value is stored exactly as written, spaces and empty parts included. The list
            // read splits it on |, trims each part and drops the empty ones, so " a | b||c" gives
            // a, b, c.
            VaultOption.WriteVaultOptionWithSite(cn, "Jobs", " a | b||c");
            Assert.Equal(" a | b||c", VaultOption.ReadVaultOptionWithSite(cn, "Jobs", "def"));
            Assert.Equal(new[] { "a", "b", "c" }, VaultOption.GetVaultOptionToListString(cn, "vlt01.Jobs", null));
            // After writing null, the read falls back to the default again.
            VaultOption.WriteVaultOptionWithSite(cn, "Jobs", null);
            Assert.Equal("def", VaultOption.ReadVaultOptionWithSite(cn, "Jobs", "def"));

            // 3990 + 3990 + 1 = 7981 characters are too long for two parts, so they are saved as
            // Big_0, Big_1 and Big_2 and joined back on load.
            string longValue = new string('x', 3990) + new string('y', 3990) + "z";
            VaultOption.SaveVaultOption(cn, "Big", longValue);
            Assert.Equal(new[] { "Big_0", "Big_1", "Big_2" }, server.VaultOptions.Keys.OrderBy(k => k));
            Assert.Equal(longValue, VaultOption.LoadVaultOption(cn, "Big"));
            // After a shorter save, loading gives only the short value, so leftovers of the longer
            // one are not joined in. A missing option loads as an empty string, not null.
            VaultOption.SaveVaultOption(cn, "Big", "short");
            Assert.Equal("short", VaultOption.LoadVaultOption(cn, "Big"));
            Assert.Equal("", VaultOption.LoadVaultOption(cn, "None"));
        }

        [Fact]
        public void TimeStampAsVaultOptionNeedsTheAdminRole()
        {
            var server = Server("Administrator");
            var stamp = new TimeStamp(TestServer.Connect(server), TimeStamp.SaveAsEnum.VaultOption);
            // With no stored stamp the time is DateTime.MinValue, so a 60-minute timeout has run
            // out.
            Assert.Equal(DateTime.MinValue, stamp.GetTimeStamp());
            Assert.True(stamp.TimeIsOut(60));
            var t = new DateTime(2024, 5, 10, 9, 0, 0);
            stamp.SetTimeStamp(t);
            Assert.Equal(t, stamp.GetTimeStamp());
            // The option holds the time as year, month, day, hour, minute and second with no
            // separators.
            Assert.Equal("20240510090000", server.VaultOptions[Resources.VaultTimeStampOptionName]);

            // With no argument the current time is stored. So neither the 60-minute timeout nor
            // the 1-minute period has run out, Disabled does not act, and OnJobProcessorActivity
            // does.
            stamp.SetTimeStamp();
            Assert.False(stamp.TimeIsOut(60));
            Assert.False(stamp.IsTimeToAction(TimeStamp.EvaluateTimeStampMode.PeriodInMinutes, 1));
            Assert.False(stamp.IsTimeToAction(TimeStamp.EvaluateTimeStampMode.Disabled));
            Assert.True(stamp.IsTimeToAction(TimeStamp.EvaluateTimeStampMode.OnJobProcessorActivity));
            Assert.False(stamp.IsTimeToAction(TimeStamp.EvaluateTimeStampMode.Daily, 0));
            // Three hours back, a 2-hour period has run out. The out overload with a 60-minute
            // period answers true with 200 as its last argument and false with 30, and in that
            // case still reports update as true.
            stamp.SetTimeStamp(DateTime.Now.AddHours(-3));
            Assert.True(stamp.IsTimeToAction(TimeStamp.EvaluateTimeStampMode.PeriodInHours, 2));
            Assert.True(stamp.IsTimeToAction(out bool update, TimeStamp.EvaluateTimeStampMode.PeriodInMinutes, 60, 200));
            Assert.False(stamp.IsTimeToAction(out update, TimeStamp.EvaluateTimeStampMode.PeriodInMinutes, 60, 30));
            Assert.True(update);
            stamp.SetTimeStamp(DateTime.Now.AddDays(-1));
            // 127 sets the seven lowest flag bits, which the test treats as every day. With a
            // stamp a day old this acts, while 0 selects no day and does not.
            var allDays = (TimeStamp.TimeStampDayOfWeek)127;
            Assert.True(stamp.IsTimeToAction(TimeStamp.EvaluateTimeStampMode.DayOfWeek, 0, allDays));
            Assert.False(stamp.IsTimeToAction(TimeStamp.EvaluateTimeStampMode.DayOfWeek, 0, 0));
            // A mode value outside the enum throws rather than returning false.
            Assert.Throws<Exception>(() => stamp.IsTimeToAction((TimeStamp.EvaluateTimeStampMode)99));

            // Deleting removes the option entirely. Once the user has no role, both setting and
            // deleting throw, with a message ending in UserHasntAdminPrivileges.
            stamp.DeleteTimeStamp();
            Assert.Empty(server.VaultOptions);
            server.UserRoles.Clear();
            var ex = Assert.Throws<Exception>(() => stamp.SetTimeStamp());
            Assert.EndsWith(Resources.UserHasntAdminPrivileges, ex.Message);
            Assert.Throws<Exception>(() => stamp.DeleteTimeStamp());
        }

        [Fact]
        public void TimeStampAsFileKeepsOnlyTheNewestVersion()
        {
            var server = Server();
            var cn = TestServer.Connect(server);
            // Server() gives no role here, yet the file mode stores the stamp, unlike the option
            // mode above.
            var stamp = new TimeStamp(cn, TimeStamp.SaveAsEnum.File);
            var t = new DateTime(2024, 5, 10, 9, 0, 0);
            // The stamp is kept in one hidden file found under VaultTimeStampFullFileName.
            stamp.SetTimeStamp(t.AddDays(-1));
            var file = server.Files.Single();
            Assert.Equal(file.Id, cn.WebServiceManager.DocumentService.FindLatestFilesByPaths(new[] { Resources.VaultTimeStampFullFileName })[0].Id);
            Assert.True(file.Hidden);
            // Although the file is checked out, here by the same user, the next stamp becomes
            // version 2 of that same file rather than a second file.
            cn.WebServiceManager.DocumentService.CheckoutFile(file.Id, CheckoutFileOptions.None, "M", "", "", out _);
            stamp.SetTimeStamp(t);
            Assert.Equal(2, server.Files.Single().VerNum);
            Assert.Equal(t, stamp.GetTimeStamp());
            // The creator is the logged-in user, named Administrator.
            Assert.Equal("Administrator", stamp.CreateUserName);

            server.UserRoles[server.LoggedInUserId] = new[] { "Administrator" };
            // After moving the file name into a subfolder, the stamps go into
            // $/Config/Jobs/Stamp.txt with its folders created. The first file stays, as the path
            // list shows.
            stamp.SaveAsVaultFullFileName = "$/Config/Jobs/Stamp.txt";
            stamp.SetTimeStamp(t);
            stamp.SetTimeStamp(t.AddHours(1));
            Assert.Equal(new[] { "$/ASC.TimeStamp.txt", "$/Config/Jobs/Stamp.txt" }, server.Files.Select(f => server.Folders.Single(d => d.Id == f.FolderId).FullName + "/" + f.Name).OrderBy(p => p));
            Assert.Equal(t.AddHours(1), stamp.GetTimeStamp());
            // A second delete is allowed. Afterwards the time reads as MinValue and the creator as
            // an empty string.
            stamp.DeleteTimeStamp();
            stamp.DeleteTimeStamp();
            Assert.Equal(DateTime.MinValue, stamp.GetTimeStamp());
            Assert.Equal("", stamp.CreateUserName);
            // A name that does not start at the vault root $/ is refused with an exception.
            Assert.Throws<Exception>(() => stamp.SaveAsVaultFullFileName = "Config/Stamp.txt");
        }
    }
}
