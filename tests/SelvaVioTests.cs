/*
 * Checks that NLogLogger writes each level to its own XML file, that TempFolderLogFileSet prunes
 * dated folders and zips logs, and that DaldeRioPdmLocalizer takes replacement names from a
 * language file. Each test instance draws fresh GUIDs for its company and app names, so temp
 * folders and the NLog rule keyed on the app name stay apart between tests. Entries flushes NLog
 * before reading a file back, so the assertions always see what was written.
 */
using EnvironmentSelectionUtility.Data.Logging;
using SelvaVio.DaldeRioPdm;
using SelvaVio.Logging;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace EnvironmentSelectionUtility.Tests
{
    /// <summary>
    /// The library's logging, log files and PDM names. Each test logs under a company and app name
    /// of its own, so folders and NLog rules do not meet.
    /// </summary>
    public class SelvaVioTests
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, which keeps the name usable as a
        /// folder name.
        /// </summary>
        private readonly string company = "Test" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Eight hex digits from a second GUID. The interrupting rule below matches loggers named
        /// app + "*", so this prefix has to stay unique.
        /// </summary>
        private readonly string app = "App" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private string TopLevelFolder
        {
            // The test expects TempFolderLogFileSet to keep its day folders under this path, so
            // RemoveOldLogs is checked against folders created here.
            get { return Path.Combine(Path.GetTempPath(), company, app); }
        }

        private static XElement[] Entries(string file)
        {
            // Without a flush, buffered entries may not have reached the file yet, and the counts
            // below would come up short.
            NLog.LogManager.Flush();
            // A missing file gives an empty array, so Assert.Single fails with a count. The
            // "<log>" wrapper lets a file of sibling entry elements parse as one document.
            return File.Exists(file) ? XElement.Parse("<log>" + File.ReadAllText(file) + "</log>").Elements().ToArray() : new XElement[0];
        }

        [Fact]
        public void EachLevelGoesToItsOwnXmlFile()
        {
            // Another thread logs while the first info entry is on its way to its file, through a
            // rule that comes before the logger's own; each thread keeps its own class and method.
            NLogLogger other = new NLogLogger("Other" + app, new TempFolderLogFileSet("Other" + app, company));
            // Only the first info entry is interrupted. WriteInfo("still on") later passes through
            // the same rule, and without this flag it would start a second thread and add another
            // entry.
            bool interrupted = false;
            NLog.Config.LoggingConfiguration config = NLog.LogManager.Configuration;
            // The rule covers the Info level only. The "Other" logger's name does not start with
            // app, so its own write does not re-enter this target.
            config.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Info, new NLog.Targets.MethodCallTarget("Interrupt" + app, (logEvent, parameters) =>
            {
                if (!interrupted)
                {
                    interrupted = true;
                    // Join holds the logging thread until the other logger's entry is written, so
                    // the interleaving is forced rather than left to timing.
                    Thread thread = new Thread(() => other.WriteInfo("other thread", "OtherCls", "OtherMeth"));
                    thread.Start();
                    thread.Join();
                }
            }), app + "*");
            // Assigning the configuration back is what makes NLog apply the added rule.
            NLog.LogManager.Configuration = config;

            TempFolderLogFileSet files = new TempFolderLogFileSet(app, company);
            NLogLogger log = new NLogLogger(app, files);

            log.WriteTrace("trace message", "Cls", "Meth", "p1");
            log.WriteDebug("debug message", "Cls", "Meth", "p2");
            log.WriteInfo("info message", "Cls", "Meth");
            log.WriteWarn("warn message", "p4");
            log.WriteError(new InvalidOperationException("error cause"), "error message", "Cls", "Meth");
            log.WriteFatal("fatal message", new ArgumentException("fatal cause"), "Cls", "Meth");

            XElement trace = Assert.Single(Entries(files.TraceLogFile));
            Assert.Equal("trace message", trace.Element("message").Value);
            Assert.Equal("Cls", trace.Element("class").Value);
            Assert.Equal("Meth", trace.Element("method").Value);
            Assert.Equal("p1", trace.Element("methodParams").Value);
            Assert.Equal("p2", Assert.Single(Entries(files.DebugLogFile)).Element("methodParams").Value);
            XElement info = Assert.Single(Entries(files.InfoLogFile));
            Assert.Equal("info message", info.Element("message").Value);
            Assert.True(interrupted);
            // The string cast gives null for a missing element instead of throwing, so an absent
            // class shows up as a value mismatch.
            Assert.Equal("Cls", (string)info.Element("class"));
            Assert.Equal("Meth", (string)info.Element("method"));
            // Context values are cleared after each write, so a later entry does not inherit them
            // (empty elements are left out).
            Assert.Null(info.Element("methodParams"));
            // WriteWarn got no class name, so the entry has no class element.
            Assert.Null(Assert.Single(Entries(files.WarningLogFile)).Element("class"));
            // Contains rather than Equal, because the exception element holds more text than the
            // message alone.
            Assert.Contains("error cause", Assert.Single(Entries(files.ErrorLogFile)).Element("exception").Value);
            XElement fatal = Assert.Single(Entries(files.FatalLogFile));
            Assert.Equal("fatal message", fatal.Element("message").Value);
            Assert.Contains("fatal cause", fatal.Element("exception").Value);

            // After this call, trace and debug writes are dropped but info still goes through.
            // That gives 1 trace, 1 debug and 2 info entries below.
            log.DisableDebugAndTraceLogging();
            log.TraceStart("Cls", "Later", new object[] { null, 1 });
            log.WriteDebug("later");
            log.WriteInfo("still on");
            Assert.False(log.IsDebugEnabled());
            Assert.Single(Entries(files.TraceLogFile));
            Assert.Single(Entries(files.DebugLogFile));
            Assert.Equal(2, Entries(files.InfoLogFile).Length);

            log.EnableDebugAndTraceLogging();
            log.TraceEnd("Cls", "Later", new object[] { "", "a", null });
            // Last, because the trace file now holds the first trace entry as well as this one.
            XElement end = Entries(files.TraceLogFile).Last();
            Assert.Equal("END", end.Element("message").Value);
            // The parameters "", "a" and null are joined with '|'. The empty string stays empty
            // and null becomes "NULL", giving "|a|NULL".
            Assert.Equal("|a|NULL", end.Element("methodParams").Value);
        }

        [Fact]
        public void RemoveOldLogsKeepsNewerFoldersAndOtherNames()
        {
            TempFolderLogFileSet files = new TempFolderLogFileSet(app, company);
            // With the default setting, a day folder 8 days old is removed and one 6 days old is
            // kept.
            string old = Path.Combine(TopLevelFolder, DateTime.Now.AddDays(-8).ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            string newer = Path.Combine(TopLevelFolder, DateTime.Now.AddDays(-6).ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            // A name that is not a date is left alone, whatever the retention.
            string other = Path.Combine(TopLevelFolder, "not a date");
            Directory.CreateDirectory(old);
            Directory.CreateDirectory(newer);
            Directory.CreateDirectory(other);

            files.RemoveOldLogs();
            Assert.False(Directory.Exists(old));
            Assert.True(Directory.Exists(newer));
            Assert.True(Directory.Exists(other));

            // Cutting retention to 5 days turns the 6-day folder into an old one.
            files.SetLogDays(5);
            files.RemoveOldLogs();
            Assert.False(Directory.Exists(newer));
            Assert.Equal(5, files.DaysToKeepLogs);
        }

        [Fact]
        public void ZipsHoldTheWrittenLogs()
        {
            TempFolderLogFileSet files = new TempFolderLogFileSet(app, company);
            // With nothing logged yet, both zips return "" instead of a path.
            Assert.Equal("", files.ZipTodaysLogs());
            Assert.Equal("", files.ZipAllLogs());

            NLogLogger log = new NLogLogger(app, files);
            log.WriteInfo("zipped");
            log.WriteError("zipped too");
            // Flushed so both files are on disk before they are zipped.
            NLog.LogManager.Flush();

            foreach (Func<string> zip in new Func<string>[] { files.ZipSessionLogs, files.ZipTodaysLogs })
            {
                string zipFile = zip();
                using (ZipArchive archive = ZipFile.OpenRead(zipFile))
                {
                    // Only Info and Error were written, so each zip holds exactly those two files.
                    // Names are sorted so the comparison does not depend on entry order.
                    Assert.Equal(new[] { Path.GetFileName(files.ErrorLogFile), Path.GetFileName(files.InfoLogFile) },
                        archive.Entries.Select(entry => entry.Name).OrderBy(name => name));
                }
                File.Delete(zipFile);
            }
        }

        [Fact]
        public void LanguageFileNamesReplaceStandardNames()
        {
            string langFile = Path.Combine(Path.GetTempPath(), company + ".lng");
            // Keys match regardless of case, and tab works as a separator. Quotes are stripped,
            // and a value with spaces is kept whole. The first NAME_FIELD_STATE wins, and the
            // indented line is not taken.
            File.WriteAllText(langFile,
                "NAME_DOCUMENT_TABLE \"Dokument\"\n" +
                "name_field_state\tStatus Feld\n" +
                "NAME_RELEASED_STRING Freigegeben\n" +
                "NAME_FIELD_STATE Ignored\n" +
                " NAME_PART_TABLE Indented\n" +
                "NAME_FIELD_UM Einheit\n");
            try
            {
                DaldeRioPdmLocalizer names = new DaldeRioPdmLocalizer(Logger.Instance.Log, langFile);
                Assert.Equal("Dokument", names.DocTable);
                Assert.Equal("Status Feld", names.StateField);
                Assert.Equal("Freigegeben", names.ReleasedState);
                // The indented line was not recognised, so PART keeps its standard name.
                Assert.Equal("PART", names.PartTable);
                // No revisions key appears in the file, so the standard name stands.
                Assert.Equal("REVISIONS", names.RevisionsTable);
                Assert.Equal("Einheit", names.UmField);
            }
            finally
            {
                File.Delete(langFile);
            }

            // The file has been deleted by now, so every name falls back to its standard value.
            DaldeRioPdmLocalizer standard = new DaldeRioPdmLocalizer(Logger.Instance.Log, langFile);
            Assert.Equal("DOCUMENT", standard.DocTable);
            Assert.Equal("STATE", standard.StateField);
            Assert.Equal("BEING_MODIFIED", standard.CheckedOutState);
            Assert.Equal("UM", standard.UmField);
        }
    }
}
