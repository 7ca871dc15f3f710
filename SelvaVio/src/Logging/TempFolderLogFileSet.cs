/*
 * Chooses where one session's log files go, and removes, gathers and zips them. The constructor
 * builds a folder <temp>/<companyName>/<appName>/<yyyyMMdd>/<HHmmss> and six per-level file paths
 * stamped with date and time, and records them as this session's logs. RemoveOldLogs deletes date
 * folders under the app folder once they are older than the retention days. The three Zip methods
 * each gather a list of .LOG paths (every log under the app folder, this session's six, or today's
 * folder) and pass it to ZipTheseLogs, which copies them into a scratch folder and zips that into
 * the temp path.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;

namespace SelvaVio.Logging
{
    /// <summary>
    /// Paths are fixed in the constructor; only the retention days can change afterwards.
    /// </summary>
    public class TempFolderLogFileSet : ILogFileSet, IManageLogFiles
    {
        /// <summary>
        /// Retention in days that RemoveOldLogs uses until SetLogDays is called.
        /// </summary>
        private const int defaultLogDays = 7;

        private string _topLevelFolder;
        private string _logFolder;
        private string _appName;
        private string _traceLogFile;
        private string _debugLogFile;
        private string _infoLogFile;
        private string _warnLogFile;
        private string _errorLogFile;
        private string _fatalLogFile;

        #region Properties

        public int DaysToKeepLogs { get { return _daysToKeepLogFiles; } }
        private string TopLevelLogFolder { get { return _topLevelFolder; } }
        private string LogFolder { get { return _logFolder; } }
        private string AppName { get { return _appName; } }
        public string TraceLogFile { get { return _traceLogFile; } }
        public string DebugLogFile { get { return _debugLogFile; } }
        public string InfoLogFile { get { return _infoLogFile; } }
        public string WarningLogFile { get { return _warnLogFile; } }
        public string ErrorLogFile { get { return _errorLogFile; } }
        public string FatalLogFile { get { return _fatalLogFile; } }

        private int _daysToKeepLogFiles = defaultLogDays;
        /// <summary>
        /// The six paths of this session, whether or not any entry has been written to them yet;
        /// ZipTheseLogs copies only those that exist.
        /// </summary>
        private List<string> sessionLogs = new List<string>();

        #endregion

        public TempFolderLogFileSet(string appName, string companyName)
        {
            _appName = appName;
            // Example: companyName "C" and appName "A" give the app folder <temp>/C/A; each
            // session adds a date folder and then a time folder below it.
            _topLevelFolder = Path.Combine(Path.GetTempPath(), companyName, AppName);
            _logFolder = Path.Combine(TopLevelLogFolder, GetDate(), GetTime());
            if (!Directory.Exists(LogFolder))
            {
                // A failure to create the folder is ignored; the object is still built with the
                // same paths.
                try
                {
                    Directory.CreateDirectory(LogFolder);
                }
                catch { }
            }

            // Each file name repeats the date and time, as in A_TRACE_<yyyyMMdd>_<HHmmss>.LOG, so
            // sessions started in different seconds produce distinct names even when their files
            // are copied into one folder.
            _traceLogFile = Path.Combine(LogFolder, AppName + "_TRACE_" + GetDateAndTime() + ".LOG");
            _debugLogFile = Path.Combine(LogFolder, AppName + "_DEBUG_" + GetDateAndTime() + ".LOG");
            _infoLogFile = Path.Combine(LogFolder, AppName + "_INFO_" + GetDateAndTime() + ".LOG");
            _warnLogFile = Path.Combine(LogFolder, AppName + "_WARNING_" + GetDateAndTime() + ".LOG");
            _errorLogFile = Path.Combine(LogFolder, AppName + "_ERROR_" + GetDateAndTime() + ".LOG");
            _fatalLogFile = Path.Combine(LogFolder, AppName + "_FATAL_" + GetDateAndTime() + ".LOG");

            sessionLogs.Add(TraceLogFile);
            sessionLogs.Add(DebugLogFile);
            sessionLogs.Add(InfoLogFile);
            sessionLogs.Add(WarningLogFile);
            sessionLogs.Add(ErrorLogFile);
            sessionLogs.Add(FatalLogFile);
        }

        private string GetDateAndTime()
        {
            return GetDate() + "_" + GetTime();
        }
        /// <summary>
        /// Month and day are padded to two digits (3 becomes "03"), giving the yyyyMMdd form that
        /// RemoveOldLogs and GetTodaysLogs match folder names against.
        /// </summary>
        private string GetDate()
        {
            var year = System.DateTime.Now.Year.ToString();
            var month = System.DateTime.Now.Month.ToString();
            var day = System.DateTime.Now.Day.ToString();

            while (month.Length < 2) { month = "0" + month; }
            while (day.Length < 2) { day = "0" + day; }

            return year + month + day;
        }
        /// <summary>
        /// Hours, minutes and seconds get the same padding, using the 24-hour Hour value.
        /// </summary>
        private string GetTime()
        {
            var hours = System.DateTime.Now.Hour.ToString();
            var minutes = System.DateTime.Now.Minute.ToString();
            var seconds = System.DateTime.Now.Second.ToString();

            while (hours.Length < 2) { hours = "0" + hours; }
            while (minutes.Length < 2) { minutes = "0" + minutes; }
            while (seconds.Length < 2) { seconds = "0" + seconds; }

            return hours + minutes + seconds;
        }

        /// <summary>
        /// No range check is made. With 0, a folder qualifies in RemoveOldLogs as soon as its day
        /// has begun, which includes today's folder and the current session's.
        /// </summary>
        public void SetLogDays(int days)
        {
            _daysToKeepLogFiles = days;
        }

        /// <summary>
        /// Only folders directly under the app folder whose names parse as dates are considered.
        /// Deletion is recursive, and a failed delete is skipped silently.
        /// </summary>
        public void RemoveOldLogs()
        {
            List<DirectoryInfo> directoriesToDelete = new List<DirectoryInfo>();

            DirectoryInfo di = new DirectoryInfo(TopLevelLogFolder);
            foreach (DirectoryInfo dir in di.GetDirectories())
            {
                string dirName = dir.Name;

                if (dirName.Length >= 8)
                {
                    // Splits yyyyMMdd and rebuilds it as MM/dd/yyyy, which the invariant culture
                    // reads month first. Any characters after the eighth stay in the day part, and
                    // the folder is skipped if that no longer parses.
                    string year = dirName.Substring(0, 4);
                    string month = dirName.Substring(4, 2);
                    string day = dirName.Substring(6);
                    dirName = month + "/" + day + "/" + year;
                    System.DateTime logDate;
                    if (System.DateTime.TryParse(dirName, CultureInfo.InvariantCulture, DateTimeStyles.None, out logDate))
                    {
                        // The parsed date is midnight of that day, so with 7 days kept a folder
                        // for day D is removed once the current time is past midnight of D+7.
                        if (logDate.AddDays(DaysToKeepLogs) < System.DateTime.Now)
                        {
                            directoriesToDelete.Add(dir);
                        }
                    }
                }
            }

            foreach (DirectoryInfo dir in directoriesToDelete)
            {
                try
                {
                    Directory.Delete(dir.FullName, true);
                }
                catch { }
            }
        }

        public string ZipAllLogs()
        {
            var logs = GetAllLogs();
            return ZipTheseLogs(logs);
        }

        public string ZipSessionLogs()
        {
            return ZipTheseLogs(sessionLogs);
        }

        public string ZipTodaysLogs()
        {
            var logs = GetTodaysLogs();
            return ZipTheseLogs(logs);
        }

        private List<string> GetAllLogs()
        {
            var dirInfo = new DirectoryInfo(TopLevelLogFolder);
            return GetLogsInThisDirectory(dirInfo);
        }

        /// <summary>
        /// Recursive walk: the files matching *.LOG in this folder come first, then those of each
        /// subfolder in turn.
        /// </summary>
        private List<string> GetLogsInThisDirectory(DirectoryInfo directoryInfo)
        {
            List<string> logs = new List<string>();

            foreach (FileInfo file in directoryInfo.GetFiles("*.LOG"))
            {
                logs.Add(file.FullName);
            }

            foreach (DirectoryInfo subDirectoryInfo in directoryInfo.GetDirectories())
            {
                foreach (string log in GetLogsInThisDirectory(subDirectoryInfo))
                {
                    logs.Add(log);
                }
            }

            return logs;
        }

        /// <summary>
        /// Looks for a folder named with today's date directly under the app folder. It returns an
        /// empty list, and so no zip, when there is none.
        /// </summary>
        private List<string> GetTodaysLogs()
        {
            List<string> logs = new List<string>();

            var todaysFolder = GetDate();
            var topLevelInfo = new DirectoryInfo(TopLevelLogFolder);
            foreach (DirectoryInfo dateDirectory in topLevelInfo.GetDirectories())
            {
                if (dateDirectory.Name == todaysFolder)
                {
                    logs = GetLogsInThisDirectory(dateDirectory);
                    break;
                }
            }

            return logs;
        }

        /// <summary>
        /// Copies the logs into a scratch folder and zips that folder into the temp path. Returns
        /// the zip path, or "" when the list is empty or the zip could not be made.
        /// </summary>
        private string ZipTheseLogs(List<string> logs)
        {
            var aboutTempDir = Path.Combine(System.IO.Path.GetTempPath(), AppName.ToUpper() + "_ABOUT_" + GetDateAndTime());
            Directory.CreateDirectory(aboutTempDir);

            foreach (var log in logs)
            {
                if (File.Exists(log))
                {
                    var logName = Path.GetFileName(log);
                    var newLogName = Path.Combine(aboutTempDir, logName);
                    try
                    {
                        // Copies overwrite by file name, so two logs with the same name from
                        // different folders leave only the last one copied in the zip.
                        File.Copy(log, newLogName, true);
                    }
                    catch { }
                }
            }

            // The zip is placed in the temp path, beside the scratch folder. If a file with this
            // name already exists, creating the zip fails and "" is returned.
            var zipFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), AppName.ToUpper() + " Logs " + GetDateAndTime() + ".zip");
            // The check is on the list, not on what was copied, so a list of only missing files
            // still returns a zip path. If creating the zip fails, "" is returned.
            if (logs.Count > 0)
            {
                try
                {
                    System.IO.Compression.ZipFile.CreateFromDirectory(aboutTempDir, zipFile);
                }
                catch { zipFile = ""; }
            }
            else
            {
                zipFile = "";
            }

            try
            {
                // The scratch folder is removed whether or not zipping succeeded.
                Directory.Delete(aboutTempDir, true);
            }
            catch { }

            return zipFile;
        }
    }
}
