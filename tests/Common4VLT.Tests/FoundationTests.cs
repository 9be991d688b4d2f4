/*
 * Tests folder creation and lookup against a test server, and that every resource the code asks
 * for is actually embedded in the assembly.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Ixsato.EVVETIA.Common4VLT;
using Ixsato.EVVETIA.Common4VLT.Properties;
using Xunit;

namespace Common4VLT.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void FolderAvailableCreatesTheMissingLevelsAndFolderExistsFindsThem()
        {
            var cn = TestServer.Connect();
            var created = FolderMaster.FolderAvailable(cn, "$/Projects/P-1/Drawings");
            Assert.Equal("$/Projects/P-1/Drawings", created.FullName);
            // A trailing slash resolves to the same folder, so calling FolderAvailable again
            // returns the existing folder instead of creating a second one.
            Assert.Equal(created.Id, FolderMaster.FolderAvailable(cn, "$/Projects/P-1/Drawings/").Id);

            // FolderExists takes the DocumentService rather than the connection and returns the
            // folder through its out parameter; the parent found here must be the one the created
            // folder hangs under.
            Assert.True(FolderMaster.FolderExists(cn.WebServiceManager.DocumentService, "$/Projects/P-1", out var parent));
            Assert.Equal(parent.Id, created.ParId);
            Assert.False(FolderMaster.FolderExists(cn.WebServiceManager.DocumentService, "$/Projects/P-2", out var missing));
            Assert.Null(missing);

            // A colon breaks the folder-name rules, so FolderAvailable throws a plain Exception
            // carrying the localized message, and the next assertion checks that nothing was
            // created.
            var ex = Assert.Throws<Exception>(() => FolderMaster.FolderAvailable(cn, "$/Projects/P:3"));
            Assert.Equal(Resources.FolderNameDoesNotMeetVaultRulesForFolderNamesConsiderChange, ex.Message);
            Assert.False(FolderMaster.FolderExists(cn.WebServiceManager.DocumentService, "$/Projects/P:3", out _));
        }

        [Fact]
        public void EveryResourceThatTheCodeNamesIsShipped()
        {
            // Culture is skipped because the generated accessor returns null until a culture is
            // set.
            foreach (var p in typeof(Resources).GetProperties(BindingFlags.Static | BindingFlags.Public).Where(p => p.Name != nameof(Resources.Culture)))
                Assert.True(p.GetValue(null) != null, p.Name);

            // GetType returns null if the class is absent, which would make the next line fail the
            // test.
            var localized = typeof(FolderMaster).Assembly.GetType("UiResources.LocalizedResources");
            foreach (var m in localized.GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Where(m => m.Name.StartsWith("Get")))
                Assert.True(m.Invoke(null, null) != null, m.Name);

            foreach (var name in new[] { "Forms.AboutBox", "Forms.FolderCloneForm", "Forms.ResultForm", "Forms.RestrictionsResultForm", "Forms.VaultFolderSelectDialog", "ConfigControls.CategoryRulesControl" })
            {
                var type = typeof(FolderMaster).Assembly.GetType("Ixsato.EVVETIA.Common4VLT." + name, true);
                // tryParents is false, so each form must embed its own invariant-culture
                // resources.
                Assert.NotNull(new ComponentResourceManager(type).GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, false));
            }
        }
    }
}
