/*
 * Exercises the folder, file, search, property, BOM and link helpers against an in-memory server
 * from TestServer.Connect. It then reads the server's stored folders, file contents, property
 * values, ACLs and BOMs directly to check what the helpers wrote. Add uploads text as a file with
 * optional dependencies and is how the tests build files. Text, Value and Latest read back a
 * file's content, a property value and the newest version. PropertyVault builds a shared setup of
 * mapped properties on one file for the property tests. Each test instance works in its own
 * temporary directory, which Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Ixsato.EVVETIA.Common4VLT;
using Ixsato.EVVETIA.Common4VLT.Properties;
using Xunit;
using File = Autodesk.Connectivity.WebServices.File;
using Folder = Autodesk.Connectivity.WebServices.Folder;
using PropType = Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.PropertyDefinition.PropertyDataType;

namespace Common4VLT.Tests
{
    public class FileTests : IDisposable
    {
        /// <summary>
        /// A fixed write time given to every uploaded file, so a download can be checked for the
        /// same last-write time.
        /// </summary>
        static readonly DateTime Written = new DateTime(2024, 5, 6, 7, 8, 9);
        /// <summary>
        /// Unique for each test instance. xUnit creates one instance per test and disposes it
        /// afterwards, which deletes the directory with its contents.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "c4v-" + Guid.NewGuid().ToString("N"));
        public void Dispose() { if (Directory.Exists(_dir)) Directory.Delete(_dir, true); }

        internal static File Add(Connection cn, string folder, string name, string text = "", params long[] children)
        {
            // The ASCII text is uploaded as one part, and the returned bytes serve as the upload
            // ticket for AddUploadedFile.
            var ticket = new ByteArray { Bytes = cn.WebServiceManager.FilestoreService.UploadFilePart(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(text))) };
            // The folder is created when missing, and each child id becomes a dependency
            // association from the new file.
            return cn.WebServiceManager.DocumentService.AddUploadedFile(FolderMaster.FolderAvailable(cn, folder).Id, name, "", Written,
                children.Select(c => new FileAssocParam { CldFileId = c, Typ = FileAssociationTypeEnum.Dependency }).ToArray(), null, FileClassification.None, false, ticket);
        }

        static string Text(VaultServer s, File f) => System.Text.Encoding.ASCII.GetString(s.FileContents[f.Id].Bytes);
        /// <summary>
        /// Returns null when the file has no value for that definition. The outer indexer throws
        /// KeyNotFoundException if the file has no property entry at all.
        /// </summary>
        static object Value(VaultServer s, File f, PropertyDefinition d) => s.PropertyValues[("FILE", f.Id)].TryGetValue(d.Id, out var v) ? v : null;
        /// <summary>
        /// Returns the newest version of the file's master, which may differ from the version
        /// passed in.
        /// </summary>
        static File Latest(Connection cn, File f) => cn.WebServiceManager.DocumentService.GetLatestFilesByMasterIds(new[] { f.MasterId })[0];

        [Fact]
        public void FolderAvailableSetsTheLibraryFlagUnderTheRootAndTheObsoleteFormFindsOrMakesFolders()
        {
            var cn = TestServer.Connect();
            var docs = cn.WebServiceManager.DocumentService;
            // The library flag marks both the new folder and its top folder below the root.
            Assert.True(FolderMaster.FolderAvailable(cn, "$/Lib/Parts", true).IsLib);
            Assert.True(docs.GetFolderByPath("$/Lib").IsLib);
            // The overload taking the document service returns only the id, and here it finds the
            // existing folder.
            Assert.Equal(docs.GetFolderByPath("$/Lib/Parts").Id, FolderMaster.FolderAvailable(docs, "$/Lib/Parts"));
            // Folders created without the flag are not library folders.
            Assert.False(docs.GetFoldersByIds(new[] { FolderMaster.FolderAvailable(docs, "$/Work/A") })[0].IsLib);
        }

        [Fact]
        public void CopyFolderTakesCategoryPropertiesAndAclToItsDepthAndReusesAnExistingTarget()
        {
            var server = new VaultServer();
            // With this role the copy takes the source's ACL, which is group 5 below. After the
            // roles are emptied, folders created later get no ACL.
            server.UserRoles[server.LoggedInUserId] = new[] { "WorkflowAssignment" };
            var cat = server.AddCategory("FLDR", "Project");
            var owner = server.AddPropertyDefinition("Owner", PropType.String, new[] { "FLDR" });
            var cn = TestServer.Connect(server);
            var docs = cn.WebServiceManager.DocumentService;
            var ext = cn.WebServiceManager.DocumentServiceExtensions;
            var root = docs.GetFolderRoot();
            var src = ext.AddFolderWithCategory("Src", root.Id, false, cat.ID);
            ext.AddFolderWithCategory("B", ext.AddFolderWithCategory("A", src.Id, false, cat.ID).Id, false, cat.ID);
            // The Owner value is set on the source only, so any Owner value on a copy had to be
            // copied.
            ext.UpdateFolderProperties(new[] { src.Id }, new[] { new PropInstParamArray { Items = new[] { new PropInstParam { PropDefId = owner.Id, Val = "Eva" } } } });
            cn.WebServiceManager.SecurityService.UpdateACL(src.Id, new[] { new ACE { UserGrpId = 5 } }, PrpgType.ROOT);
            object Owner(Folder f) => server.PropertyValues[("FLDR", f.Id)].TryGetValue(owner.Id, out var v) ? v : null;

            // With ACL on and depth 1, the copy gets the category, the Owner value and ACL group
            // 5. A is created below it but not B.
            Assert.True(new FolderCloner(cn, true, 1).CopyFolder(src, root, "Copy", out string err), err);
            var copy = docs.GetFolderByPath("$/Copy");
            Assert.Equal((cat.ID, "Eva", 5L), (copy.Cat.CatId, Owner(copy), server.EntityACLs[copy.Id].ACEArray[0].UserGrpId));
            Assert.True(FolderMaster.FolderExists(docs, "$/Copy/A", out _));
            Assert.False(FolderMaster.FolderExists(docs, "$/Copy/A/B", out _));
            // With no ACL and no recursion, only the folder itself is copied.
            Assert.True(new FolderCloner(cn, false, false).CopyFolder(src, root, "Only", out err), err);
            Assert.True(FolderMaster.FolderExists(docs, "$/Only", out _));
            Assert.False(FolderMaster.FolderExists(docs, "$/Only/A", out _));

            server.UserRoles[server.LoggedInUserId] = new string[0];
            // An existing target of the same name is reused, keeping its id. The passed dictionary
            // overrides Owner, and full recursion now adds A/B below it.
            Assert.True(new FolderCloner(cn, true, true).CopyFolder(src, root, "Copy", new Dictionary<long, object> { [owner.Id] = "Jan" }, out err), err);
            Assert.Equal((copy.Id, "Jan"), (docs.GetFolderByPath("$/Copy").Id, Owner(copy)));
            Assert.True(FolderMaster.FolderExists(docs, "$/Copy/A/B", out var deep));
            // With no roles, the newly created B gets no ACL entry.
            Assert.False(server.EntityACLs.ContainsKey(deep.Id));

            // A subfolder whose category has been removed from the server makes both overloads
            // fail.
            var gone = server.AddCategory("FLDR", "Gone");
            ext.AddFolderWithCategory("G", src.Id, false, gone.ID);
            server.Categories.Remove(gone);
            Assert.False(new FolderCloner(cn, false, true).CopyFolder(src, root, "Part", out err));
            Assert.False(new FolderCloner(cn, false, true).CopyFolder(src, root, "Part", null, out err));
        }

        [Fact]
        public void DownloadFileReadsThePartsAndSetsTheVaultTimes()
        {
            // Parts of at most 3 bytes split the 11-byte text into 3, 3, 3 and 2 bytes, so the
            // whole text only comes back if DownloadFile joins every part.
            var server = new VaultServer { MaximumPartSize = 3 };
            var cn = TestServer.Connect(server);
            var file = Add(cn, "$/D", "a.txt", "hello world");
            // Directory x does not exist yet, and the download has to create it.
            string local = Path.Combine(_dir, "x", "a.txt");
            FileMaster.DownloadFile(cn, file, local);
            Assert.Equal("hello world", System.IO.File.ReadAllText(local));
            Assert.Equal(Written, System.IO.File.GetLastWriteTime(local));
            // An empty file gives empty contents.
            Assert.Empty(FileMaster.DownloadFileContents(cn, cn.WebServiceManager.DocumentService.GetDownloadTicketsByFileIds(new[] { Add(cn, "$/D", "e.txt").Id })[0]));
        }

        [Fact]
        public void FileDownloadedToLocalDirChecksOutAndNamesTheUserWhoHoldsTheFile()
        {
            var server = new VaultServer();
            var cn = TestServer.Connect(server);
            var file = Add(cn, "$/D", "a.txt", "abc");
            // The path overload checks the file out to the current user and writes it into the
            // directory under its own name.
            Assert.True(FileMaster.FileDownloadedToLocalDir(cn, "$/D/a.txt", true, _dir, out string err), err);
            Assert.Equal("abc", System.IO.File.ReadAllText(Path.Combine(_dir, "a.txt")));
            Assert.Equal((true, server.LoggedInUserId), (Latest(cn, file).CheckedOut, Latest(cn, file).CkOutUserId));

            // From here on, a second user holds the checkout.
            var eva = new User { Id = server.NewId(), Name = "Eva" };
            server.Users.Add(eva);
            var held = Latest(cn, file);
            held.CkOutUserId = eva.Id;
            // A non-administrator is told the file is held by the Another placeholder. Once the
            // current user is an administrator, the message names the holder.
            Assert.False(FileMaster.FileDownloadedToLocalDir(cn, held, true, Path.Combine(_dir, "b.txt"), out err));
            Assert.Contains(string.Format(Resources.FileIsCheckedOutToUserOnMachine, "a.txt", Resources.Another, held.CkOutMach), err);
            server.Roles["Administrator"] = new long[] { 111 };
            server.UserRoles[server.LoggedInUserId] = new[] { "Administrator" };
            Assert.False(FileMaster.FileDownloadedToLocalDir(cn, held, true, Path.Combine(_dir, "b.txt"), out err));
            Assert.Contains(string.Format(Resources.FileIsCheckedOutToUserOnMachine, "a.txt", "Eva", held.CkOutMach), err);
        }

        [Fact]
        public void FileUploadedIntoAdmsFolderAddsNewVersionsAndFollowsTheUniqueNameSetting()
        {
            var server = new VaultServer();
            var cn = TestServer.Connect(server);
            FolderMaster.FolderAvailable(cn, "$/U");
            FolderMaster.FolderAvailable(cn, "$/V");
            Directory.CreateDirectory(_dir);
            string local = Path.Combine(_dir, "n.txt"), err = null, target = "$/U";
            // Uploading the same local file twice with different text adds a second version rather
            // than a second file, and leaves it checked in.
            foreach (string text in new[] { "one", "two" })
            {
                System.IO.File.WriteAllText(local, text);
                Assert.True(FileMaster.FileUploadedIntoAdmsFolder(cn, local, ref target, null, DateTime.MinValue, null, FileClassification.None, false, ref err), err);
            }
            var file = cn.WebServiceManager.DocumentService.FindLatestFilesByPaths(new[] { "$/U/n.txt" })[0];
            Assert.Equal((2, "two", false), (file.VerNum, Text(server, file), file.CheckedOut));

            // When unique names are required, the file may only be uploaded into the folder that
            // already holds it, and the error names $/U.
            server.UniqueFileNameRequired = true;
            target = "$/V";
            Assert.False(FileMaster.FileUploadedIntoAdmsFolder(cn, local, ref target, null, DateTime.MinValue, null, FileClassification.None, false, ref err));
            Assert.Contains(string.Format(Resources.TheFileCanOnlyBeUploadedIntoTheFolder, "n.txt", "$/U"), err);
            server.UniqueFileNameRequired = false;
            // Without that setting, a second file of the same name is added in $/V.
            Assert.True(FileMaster.FileUploadedIntoAdmsFolder(cn, local, ref target, null, DateTime.MinValue, null, FileClassification.None, false, ref err), err);
            // The count reports the two folders that now hold n.txt.
            Assert.Equal(2, FileMaster.GetFoldersContainingFile(cn, "n.txt", out var folders));
        }

        [Fact]
        public async System.Threading.Tasks.Task SearchesPageByBookmarkAndMissingPathsGiveIdMinusOne()
        {
            // A page size of 1 means every search has to continue by bookmark to see more than one
            // result.
            var server = new VaultServer { SearchPageSize = 1 };
            var cn = TestServer.Connect(server);
            var docs = cn.WebServiceManager.DocumentService;
            var a = Add(cn, "$/A", "x.ipt");
            Add(cn, "$/B/C", "x.ipt");
            Add(cn, "$/B", "y.ipt");
            // The name search ignores case and returns each containing folder once, in path order.
            Assert.Equal(2, FileMaster.GetFoldersContainingFile(cn, "X.ipt", out var folders));
            Assert.Equal(new[] { "$/A", "$/B/C" }, folders);

            Assert.True(FileMaster.FileExistsInSpecifiedFolder(docs, "x.ipt", "$/A", out long id, out long masterId));
            Assert.Equal((a.Id, a.MasterId), (id, masterId));
            // A trailing slash is accepted. $/B itself holds only y.ipt, while its subfolder C
            // holds x.ipt.
            Assert.False(FileMaster.FileExistsInSpecifiedFolder(docs, "x.ipt", "$/B/", out long _, out long _));
            Assert.True(FileMaster.FileExistsInSpecifiedFolder(docs, "x.ipt", "$/B/C/", out File found));
            Assert.False(FileMaster.FileExistsInSpecifiedFolder(docs, "z.ipt", "$/A", out found));

            var name = cn.PropertyManager.GetPropertyDefinitionBySystemName("Name");
            var cond = new SrchCond { PropDefId = name.Id, SrchOper = 3, SrchTxt = "x.ipt", PropTyp = PropertySearchType.SingleProperty };
            // Both x.ipt files are found, and a search that matches nothing returns false.
            Assert.True(FileMaster.FilesFoundInVault(docs, new[] { cond }, null, out File[] files));
            Assert.Equal(2, files.Length);
            cond.SrchTxt = "none";
            Assert.False(FileMaster.FilesFoundInVault(docs, new[] { cond }, null, out files));

            cond.SrchTxt = "x.ipt";
            // After this ACL is set on a's master, the test expects searches to return only the
            // other x.ipt.
            cn.WebServiceManager.SecurityService.UpdateACL(a.MasterId, new[] { new ACE { UserGrpId = server.LoggedInUserId, PermisArray = new[] { new AccessPermis { Id = 1 } } } }, PrpgType.ROOT);
            // Runs on another task with a 5-second limit, so a bookmark loop that never ends fails
            // the test instead of hanging it.
            var hidden = System.Threading.Tasks.Task.Run(() => (FileMaster.GetFoldersContainingFile(cn, "x.ipt", out folders), FileMaster.FilesFoundInVault(docs, new[] { cond }, null, out files)));
            Assert.Same(hidden, await System.Threading.Tasks.Task.WhenAny(hidden, System.Threading.Tasks.Task.Delay(5000)));
            Assert.Equal(((1, true), "$/B/C", 1), (await hidden, folders.Single(), files.Length));
        }

        [Fact]
        public void GetModelsFileIsDependentOnListsModelsOnceAndFollowsDrawings()
        {
            var cn = TestServer.Connect();
            var a = Add(cn, "$/M", "a.ipt");
            var b = Add(cn, "$/M", "b.iam", "", a.Id);
            var c = Add(cn, "$/M", "c.ipt");
            var sub = Add(cn, "$/M", "sub.idw", "", c.Id, a.Id);
            // top.idw depends on b.iam, sub.idw and e.idw; b.iam depends on a.ipt, and sub.idw
            // depends on c.ipt and a.ipt.
            var top = Add(cn, "$/M", "top.idw", "", b.Id, sub.Id, Add(cn, "$/M", "e.idw").Id);
            // With or without recursion, c.ipt is reached through sub.idw, and a.ipt, reached
            // twice, is listed once. e.idw adds nothing.
            foreach (bool recurse in new[] { false, true })
            {
                // Starts as null, and the method has to create the list it fills.
                List<File> models = null;
                FileMaster.GetModelsFileIsDependentOn(cn.WebServiceManager.DocumentService, top.Id, recurse, ref models);
                Assert.Equal(new[] { "a.ipt", "b.iam", "c.ipt" }, models.Select(m => m.Name).OrderBy(n => n));
            }
        }

        static (VaultServer, Connection, File, PropertyDefinition[]) PropertyVault()
        {
            var server = new VaultServer();
            // A content source provider that can write .ipt files, and .ipt files are assigned to
            // it.
            var inv = server.AddContentSourceProvider("Inventor");
            inv.WriteSources = new[] { ".ipt" };
            server.ContentSourceIdsByExtension[".ipt"] = inv.Id;
            // Three string file properties: Title, Cost and Note.
            var defs = new[] { "Title", "Cost", "Note" }.Select(n => server.AddPropertyDefinition(n, PropType.String, new[] { "FILE" })).ToArray();
            // Title is mapped both ways, Cost is only read from the file, and Note has no mapping.
            server.AddMapping(defs[0], "FILE", inv, "Title", MappingDirection.Write);
            server.AddMapping(defs[0], "FILE", inv, "Title", MappingDirection.Read);
            server.AddMapping(defs[1], "FILE", inv, "Cost", MappingDirection.Read);
            var cn = TestServer.Connect(server);
            var child = Add(cn, "$/P", "c.ipt");
            // p.ipt depends on c.ipt, so the test can check that associations survive new
            // versions.
            var file = Add(cn, "$/P", "p.ipt", "bytes", child.Id);
            server.FileContents[file.Id].ComponentProperties["Cost"] = "5";
            server.FileContents[file.Id].ComponentProperties["Title"] = "old";
            // The BOM has one Title property, whose component attribute holds "old".
            server.FileContents[file.Id].Bom = new BOM
            {
                PropArray = new[] { new BOMProp { Id = 1, Moniker = "Title" } },
                CompAttrArray = new[] { new BOMCompAttr { Id = 1, CompId = 0, PropId = 1, Val = "old" } },
            };
            return (server, cn, file, defs);
        }

        [Fact]
        public void UpdatePropertiesWritesMappedValuesIntoTheFileAndTheRestIntoTheVault()
        {
            var (server, cn, file, defs) = PropertyVault();
            var values = new Dictionary<long, object> { [defs[0].Id] = "New", [defs[1].Id] = "7", [defs[2].Id] = "n" };
            // The result is a new checked-in version whose content bytes are unchanged. Only the
            // mapped Title is written into the file's component properties.
            var v2 = FileMaster.UpdateProperties(cn, file, values);
            Assert.Equal((2, false, "bytes"), (v2.VerNum, v2.CheckedOut, Text(server, v2)));
            Assert.Equal("New", server.FileContents[v2.Id].ComponentProperties["Title"]);
            // Cost reads "5", the file's value taken through its read mapping, not the "7" that
            // was passed.
            Assert.Equal(new object[] { "New", "5", "n" }, defs.Select(d => Value(server, v2, d)));
            // The dependency on c.ipt is carried over to the new version.
            Assert.Equal(server.FileAssociations[file.Id][0].CldFileId, server.FileAssociations[v2.Id][0].CldFileId);

            // The BOM attribute of the new version changes as well, while the first version's BOM
            // keeps "old".
            var v3 = FileMaster.UpdatePropertiesAndBOM(cn, v2, new Dictionary<long, object> { [defs[0].Id] = "BOM" });
            Assert.Equal(("BOM", "BOM"), (Value(server, v3, defs[0]), server.FileContents[v3.Id].Bom.CompAttrArray[0].Val));
            Assert.Equal("old", server.FileContents[file.Id].Bom.CompAttrArray[0].Val);

            // Without the Title BOM property, the call throws Exception, and the file is not left
            // checked out at version 3.
            server.FileContents[v3.Id].Bom.PropArray = new BOMProp[0];
            Assert.Throws<Exception>(() => FileMaster.UpdatePropertiesAndBOM(cn, v3, new Dictionary<long, object> { [defs[0].Id] = "x" }));
            Assert.Equal((3, false), (Latest(cn, file).VerNum, Latest(cn, file).CheckedOut));
            // When the file is already checked out, UpdateProperties throws, and the checkout
            // stays in place.
            cn.WebServiceManager.DocumentService.CheckoutFile(v3.Id, CheckoutFileOptions.Master, "PC", "p.ipt", "", out _);
            Assert.Throws<Exception>(() => FileMaster.UpdateProperties(cn, v3, values));
            Assert.True(Latest(cn, file).CheckedOut);
        }

        [Fact]
        public void SyncPropertiesWritesTheVaultValuesIntoTheFileOnlyWhenTheyDifferAndStopsAtCloakedClasses()
        {
            var (server, cn, file, defs) = PropertyVault();
            server.SetPropertyValue("FILE", file.Id, defs[0].Id, "Vault");
            var svc = cn.WebServiceManager;
            // The vault Title differs from the file's "old", so sync writes it into a new
            // checked-in version.
            var v2 = new PropertySync(svc).SyncProperties(svc, file, "sync", true, out _, out string[] cloaked);
            Assert.Equal((2, false, "Vault", "Vault"), (v2.VerNum, v2.CheckedOut, server.FileContents[v2.Id].ComponentProperties["Title"], Value(server, v2, defs[0])));
            // Nothing differs now, so the same File object comes back and no version is added.
            Assert.Same(v2, new PropertySync(svc).SyncProperties(svc, v2, "sync", true, out _, out cloaked));

            var item = server.AddPropertyDefinition("Stock", PropType.String, new[] { "ITEM" });
            // An ITEM property read from the file. With ITEM cloaked and the last argument true,
            // sync returns the same version without a checkout and reports ITEM.
            server.AddMapping(item, "ITEM", server.ContentSourceProviders[0], "Stock", MappingDirection.Read);
            server.FileContents[v2.Id].ComponentProperties["Stock"] = "S-1";
            server.CloakedEntityClasses.Add("ITEM");
            var same = new PropertySync(svc).SyncProperties(svc, v2, "sync", true, out _, out cloaked, true);
            Assert.Equal((v2.Id, false, "ITEM"), (same.Id, same.CheckedOut, cloaked.Single()));
        }

        [Fact]
        public void FileBomRowsMergeReferenceRowsAndSkipPhantomAndInseparableOnes()
        {
            var cn = TestServer.Connect();
            var server = cn.WebServiceManager.StandInServer;
            var p1 = Add(cn, "$/B", "p1.ipt");
            // Builds a BOM whose root component 0 has the given children. Each child gets an
            // instance under the root with quantity Q and override Over, and a primary-scheme
            // occurrence at depth 1 ordered by its id. Only component 1 gets detail id P.
            File Asm(string name, BOMStructureEnum root, params (long Id, string Uid, long XRef, BOMStructureEnum S, int Q, int Over)[] comps)
            {
                var f = Add(cn, "$/B", name);
                server.FileContents[f.Id].Bom = new BOM
                {
                    CompArray = new[] { new BOMComp { Id = 0, UniqueId = name, XRefId = -1, BOMStruct = root } }
                        .Concat(comps.Select(c => new BOMComp { Id = c.Id, UniqueId = c.Uid, XRefId = c.XRef, BOMStruct = c.S, BaseQty = 1, BaseUOM = "Each" })).ToArray(),
                    InstArray = comps.Select(c => new BOMInst { ParId = 0, CldId = c.Id, Quant = c.Q, QuantOverde = c.Over }).ToArray(),
                    SchmArray = new[] { new BOMSchm { Id = 1, SchmTyp = SchemeTypeEnum.kPrimaryBOMSchemeType } },
                    SchmOccArray = comps.Select(c => new BOMSchmOccur { SchmId = 1, ParOccurId = -1, CompId = c.Id, Depth = 1, Order = (int)c.Id, DtlId = c.Id == 1 ? "P" : null }).ToArray(),
                };
                return f;
            }
            // s.iam holds P1 with quantity 3 overridden to 5, and ph.iam has a phantom root.
            var s = Asm("s.iam", BOMStructureEnum.kNormalBOMStructure, (1, "P1", p1.Id, BOMStructureEnum.kNormalBOMStructure, 3, 5));
            var ph = Asm("ph.iam", BOMStructureEnum.kPhantomBOMStructure, (1, "P1", p1.Id, BOMStructureEnum.kNormalBOMStructure, 4, -1));
            // a.iam holds P1 directly, s.iam and ph.iam as reference rows, and an inseparable P2.
            var a = Asm("a.iam", BOMStructureEnum.kNormalBOMStructure, (1, "P1", p1.Id, BOMStructureEnum.kNormalBOMStructure, 2, -1),
                (2, "s.iam", s.Id, BOMStructureEnum.kReferenceBOMStructure, 1, -1), (3, "ph.iam", ph.Id, BOMStructureEnum.kReferenceBOMStructure, 1, -1),
                (4, "P2", p1.Id, BOMStructureEnum.kInseperableBOMStructure, 1, -1));

            // The test expects everything to collapse into a single P1 row with quantity 5 and
            // total 7.
            var row = new FileBOMRetriever(cn).GetFileBOMRows(a.Id).Single();
            Assert.Equal((p1.Id, "P1", 5.0, 7.0), (row.FileId, row.BOMComp.UniqueId, row.Quant, row.TotalQty));
            var m = Asm("m.iam", BOMStructureEnum.kNormalBOMStructure, (1, "P1", p1.Id, BOMStructureEnum.kNormalBOMStructure, 2, -1),
                (2, "s.iam", s.Id, BOMStructureEnum.kReferenceBOMStructure, 2, -1), (3, "ph.iam", ph.Id, BOMStructureEnum.kReferenceBOMStructure, 3, -1),
                (4, "P1", p1.Id, BOMStructureEnum.kNormalBOMStructure, 2, 5), (5, "X", s.Id, BOMStructureEnum.kNormalBOMStructure, 1, -1));
            // Component 4's instance is moved under component 3, a second instance of component 1
            // is added under it, and component 4's scheme occurrence is removed, so component 4
            // appears only through its parent.
            var mb = server.FileContents[m.Id].Bom;
            mb.InstArray[3].ParId = 3;
            mb.InstArray = mb.InstArray.Append(new BOMInst { ParId = 3, CldId = 1, Quant = 1, QuantOverde = -1 }).ToArray();
            mb.SchmOccArray = mb.SchmOccArray.Where(o => o.CompId != 4).ToArray();
            // The P1 rows merge into quantity 17 and total 30. X, a normal row pointing at s.iam,
            // stays a separate row.
            Assert.Equal(new[] { (p1.Id, "P1", 17.0, 30.0), (s.Id, "X", 1.0, 1.0) },
                new FileBOMRetriever(cn).GetFileBOMRows(m.Id).Select(r => (r.FileId, r.BOMComp.UniqueId, r.Quant, r.TotalQty)));

            var bom = cn.WebServiceManager.DocumentService.GetBOMByFileId(a.Id);
            // Component 1 has detail id P, so its position is P, with quantity 2 and the base
            // unit.
            Bomings.GetFileBomChildData(cn.WebServiceManager.DocumentService, bom, bom.SchmOccArray[0], true, out string pos, out double qty, out string uom);
            Assert.Equal(("P", 2.0, "Each"), (pos, qty, uom));
            // Component 2 has no detail id, and its position comes out as "2", which is both its
            // order and its id.
            Bomings.GetFileBomChildData(cn.WebServiceManager.DocumentService, bom, bom.SchmOccArray[1], true, out pos, out qty, out uom);
            Assert.Equal(("2", 1.0), (pos, qty));
        }

        /// <summary>
        /// Entity with fixed iteration id 9, master id 8 and name 100-2; each test sets its class.
        /// </summary>
        class Ent : IEntity
        {
            public EntityClass EntityClass { get; set; }
            public long EntityIterationId => 9;
            public long EntityMasterId => 8;
            public string EntityName => "100-2";
        }

        [Fact]
        public void LinkMasterBuildsLinksForFilesItemsAndChangeOrdersOnly()
        {
            var cn = TestServer.Connect();
            var file = Add(cn, "$/L", "a b.ipt");
            var lm = new LinkMaster(cn, new FileIteration(cn, file));
            // For a file, the object id is its full path.
            Assert.Equal("$/L/a b.ipt", lm.VeLinkObjectID);
            Assert.Equal("http://localhost/AutodeskTC/Vault/default.aspx#currentfolder=file/" + file.MasterId, lm.TcLinkMaster);
            // The path is URL-encoded in the HTTP link: $ and / become %24 and %2f, and the space
            // becomes +.
            Assert.Equal("http://localhost/ExportToVault/GetFile.aspx?vaultName=Vault&file=%24%2fL%2fa+b.ipt&type=OBJECT_TYPE_FILE", lm.VeLinkAsHttp);
            Assert.Contains("ServerName=localhost" + Environment.NewLine + "VaultName=Vault", lm.VeLinkAcrContents);
            Assert.Contains("RefType=OBJECT_TYPE_FILE" + Environment.NewLine + "RefString=$/L/a b.ipt", lm.VeLinkAcrContents);
            // A blank third argument gives empty contents.
            Assert.Equal("", LinkMaster.GetAcrContents("s", "v", " ", "x"));

            // An item uses its name as object id, and the search link ends with that name.
            var item = new LinkMaster(cn, new Ent { EntityClass = new EntityClass("ITEM") });
            Assert.Equal(("OBJECT_TYPE_ITEM", "100-2"), (item.VeLinkObjectType, item.VeLinkObjectID));
            Assert.EndsWith("#searchable=true&pg=1&cd=false&c=100-2&r=1", item.TcSearchResult);
            // A change order link uses the master id, 8.
            Assert.EndsWith("currentfolder=co/8", new LinkMaster(cn, new Ent { EntityClass = new EntityClass("CO") }).TcLinkMaster);
            // Folders are not supported, and the constructor throws Exception.
            Assert.Throws<Exception>(() => new LinkMaster(cn, new Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder(cn, cn.WebServiceManager.DocumentService.GetFolderRoot())));
        }
    }
}
