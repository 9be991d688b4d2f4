/*
 * Checks the Utilities helpers: per-user settings stored and removed by section and key, a
 * level-filtered Logger and a day-stamped ProtocolWriter, loose text-to-number and text-to-bool
 * conversion, SQL literal formatting, string encoding, and Filer's folder creation and file
 * deletion.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Ixsato.EVVETIA.Common4VLT.Utilities;
using Xunit;

namespace Common4VLT.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void UserSettingsAreWrittenReadAndDeleted()
        {
            // After DeleteUserSetting the given default "none" comes back, and DeleteTree removes
            // the whole "Tests" section along with its keys.
            Registry.SetUserSetting("Tests", "Key", "v1");
            Assert.Equal("v1", Registry.GetUserSetting("Tests", "Key", "none"));
            Registry.DeleteUserSetting("Tests", "Key");
            Assert.Equal("none", Registry.GetUserSetting("Tests", "Key", "none"));
            Registry.SetUserSetting("Tests", "Key", "v2");
            Registry.DeleteTree("Tests");
            Assert.Equal("none", Registry.GetUserSetting("Tests", "Key", "none"));
        }

        [Fact]
        public void LoggerWritesByLevelAndProtocolWriterByDay()
        {
            // At TraceLevel.Warning the warning is written and the info line is dropped. An
            // exception entry is written as class-qualified method, "-stage", then " - " and the
            // exception message.
            var log = new Logger(typeof(UtilitiesTests).Assembly, TraceLevel.Warning, true, "C4VTests");
            log.Log("a warning", TraceLevel.Warning);
            log.Log("some info", TraceLevel.Info);
            log.Log(MethodBase.GetCurrentMethod(), new Exception("boom"), "stage");
            string text = File.ReadAllText(log.FullFileName);
            Assert.Contains(" [Warning] - a warning", text);
            Assert.DoesNotContain("info", text);
            Assert.Contains(" [Error] - Common4VLT.Tests.UtilitiesTests.LoggerWritesByLevelAndProtocolWriterByDay-stage - boom", text);
            // While another stream holds the file with FileShare.None, Log still returns the
            // message text instead of throwing.
            using (new FileStream(log.FullFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.Equal("locked", log.Log("locked"));
            var host = AppDomain.CreateDomain("host", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(log.GetType().Assembly.Location) });
            // Building a Logger with TraceLevel.Off inside a second AppDomain, based in the
            // logger's own folder, must not throw; the domain is unloaded right after.
            host.DoCallBack(() => new Logger(typeof(UtilitiesTests).Assembly, TraceLevel.Off, false, "C4VTests"));
            AppDomain.Unload(host);

            var protocol = new ProtocolWriter { SubFolder = "C4VTests", FileName = "run" };
            // The protocol file name is the FileName plus "_" and today's date as yyyy-MM-dd plus
            // ".protocol". It is deleted first so only this run's lines are read.
            Assert.EndsWith("run_" + DateTime.Now.ToString("yyyy-MM-dd") + ".protocol", protocol.FullFileName);
            File.Delete(protocol.FullFileName);
            protocol.Msg("one");
            protocol.Msg(new[] { "two", "three" });
            protocol.ProtocolOn = false;
            protocol.Msg("off");
            // Each message, and each element of an array, becomes its own CRLF-ended line, and
            // nothing is written once ProtocolOn is false.
            Assert.Equal("one\r\ntwo\r\nthree\r\n", File.ReadAllText(protocol.FullFileName));
        }

        [Fact]
        public void ConversionsReadLooseTextAndWriteSql()
        {
            // ToBool reads "Checked", a trimmed "tick", "TRUE" and the non-zero number 3 as true.
            // Null, empty, "N", unchecked forms, "0" and unknown text read as false.
            Assert.All(new object[] { "Checked", " tick ", "TRUE", 3 }, v => Assert.True(v.ToBool()));
            Assert.All(new object[] { null, "", "N", "unchecked", "Untick", "0", "maybe" }, v => Assert.False(v.ToBool()));
            // Leading signed digits are read, so "-12abc" gives -12, padding is trimmed, and null
            // gives 0. A number beyond int range throws OverflowException rather than clamping.
            Assert.Equal((-12L, 42, 0L), ("-12abc".ToLong(), " 42 ".ToInt(), ((object)null).ToLong()));
            Assert.Throws<OverflowException>(() => "99999999999".ToInt());
            // A comma counts as a decimal separator, and parsing stops at the first character that
            // no longer fits: "1,5x" gives 1.5, "-2.5.3" gives -2.5, and an empty string gives 0.
            Assert.Equal((1.5, -2.5, 0.0), ("1,5x".ToDouble(), "-2.5.3".ToDouble(), "".ToDouble()));
            // Rounding keeps significant figures, not decimal places: 0.012345 to 2 gives 0.012,
            // and -1234.5 to 3 gives -1230.
            Assert.Equal(0.012, Conversions.RoundToSignificantFigures(0.012345, 2), 12);
            Assert.Equal(-1230, Conversions.RoundToSignificantFigures(-1234.5, 3), 9);

            Assert.Equal("NULL", Conversions.ToSqlSyntax(null));
            Assert.Equal("NULL", Conversions.ToSqlSyntax(DBNull.Value));
            // Strings become N'...' literals with single quotes doubled, and a newline becomes
            // +CHAR(10)+ between two literals.
            Assert.Equal("N'O''Neil'+CHAR(10)+N'X'", Conversions.ToSqlSyntax("O'Neil\nX"));
            Assert.Equal("'c'", Conversions.ToSqlSyntax('c', false));
            Assert.Equal("1", Conversions.ToSqlSyntax(true));
            // Dates earlier than 1753-01-01, the smallest SQL Server datetime, are clamped to it,
            // and all dates use the ODBC {ts '...'} form with milliseconds.
            Assert.Equal("{ts '1753-01-01 00:00:00.000'}", Conversions.ToSqlSyntax(new DateTime(1500, 1, 1)));
            Assert.Equal("{ts '2024-05-06 07:08:09.010'}", Conversions.ToSqlSyntax(new DateTime(2024, 5, 6, 7, 8, 9, 10)));
            Assert.Equal("1.5", Conversions.ToSqlSyntax(1.5));

            Assert.Equal("660", "A".StringEncode());
            // Decoding reverses encoding, including the non-ASCII "ß" and the space.
            Assert.Equal("Straße 1", "Straße 1".StringEncode().StringDecode());
        }

        [Fact]
        public void FilerDeletesReadOnlyFilesAndMakesFolders()
        {
            // A unique temp folder keeps runs apart; it is removed with everything in it at the
            // end.
            string dir = Path.Combine(Path.GetTempPath(), "c4v-" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(dir, "a", "b.txt");
            string err = null;
            // FileFolderAvailable creates the missing "a" folder for the file path.
            Assert.True(Filer.FileFolderAvailable(file, out err));
            File.WriteAllText(file, "x");
            File.SetAttributes(file, FileAttributes.ReadOnly);
            // A read-only file is still deleted, with an empty error text. Deleting a file that no
            // longer exists also returns true.
            Assert.True(Filer.DeleteFile(file, ref err));
            Assert.Equal("", err);
            Assert.False(File.Exists(file));
            Assert.True(Filer.DeleteFile(file, ref err));

            File.WriteAllText(Path.Combine(dir, "f"), "");
            // A file named "f" blocks the folder path, so the call returns false and fills the
            // error text.
            Assert.False(Filer.FileFolderAvailable(Path.Combine(dir, "f", "g", "h.txt"), out err));
            Assert.NotEmpty(err);
            Assert.Equal("a_b", Filer.GetFileNameWithoutInvalidPathChars("a/b", '_'));
            Directory.Delete(dir, true);
        }
    }
}
