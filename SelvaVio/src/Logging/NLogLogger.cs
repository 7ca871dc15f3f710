/*
 * Sends an application's log messages to NLog, one XML-formatted file per level, and lets callers
 * turn pairs of levels off. The constructor builds six file targets from the paths an ILogFileSet
 * supplies and adds one rule per level for loggers whose name starts with the app name. It then
 * fetches the logger named by the app name, so each entry reaches the file for its own level. The
 * Write overloads check a per-instance flag, put class, method and parameter strings in the
 * thread's mapped diagnostics context, log, and blank those keys again. TraceStart and TraceEnd
 * join argument arrays into one "|"-separated string and write a START or END trace entry.
 */
using NLog;
using System;
using System.Text;

// MappedDiagnosticsContext keeps the class, method and parameters per thread; NLog 5 marks it
// obsolete but still supports it.
#pragma warning disable CS0618

namespace SelvaVio.Logging
{
    /// <summary>
    /// Every instance edits the process-wide LogManager.Configuration, so the targets and rules one
    /// instance adds stay in place alongside any already configured.
    /// </summary>
    public class NLogLogger : ILogger, IEnableDisableLogging
    {
        /// <summary>
        /// Names the logger, prefixes the six target names, and forms the "AppName*" pattern that
        /// each rule matches.
        /// </summary>
        private string _appName;
        /// <summary>
        /// Source of the six file paths. They are read only while ConfigureLogging runs, so later
        /// changes to what it returns do not move the targets.
        /// </summary>
        private ILogFileSet _logFileSet;
        /// <summary>
        /// The logger named exactly AppName, which matches the "AppName*" rules added in
        /// ConfigureLogging.
        /// </summary>
        private NLog.Logger _log;

        public string AppName { get { return _appName; } }

        public ILogFileSet LogFileSet { get { return _logFileSet; } }
        private NLog.Logger Log { get { return _log; } }

        /// <summary>
        /// ConfigureLogging reads AppName and LogFileSet, so both fields must be assigned before it
        /// runs; the logger is fetched only after the configuration has been updated.
        /// </summary>
        public NLogLogger(string appName, ILogFileSet logFileSet)
        {
            _appName = appName;
            _logFileSet = logFileSet;
            ConfigureLogging();

            _log = LogManager.GetLogger(AppName);
        }
        /// <summary>
        /// Builds one FileTarget per level, each with its own XML layout, and registers a
        /// single-level rule for each in the global configuration. Example: AppName "A" gives
        /// targets "AtraceLog" through "AfatalLog" and the rule pattern "A*".
        /// </summary>
        private void ConfigureLogging()
        {
            //Configurations
            var traceLog = new NLog.Targets.FileTarget(AppName + "traceLog");
            var debugLog = new NLog.Targets.FileTarget(AppName + "debugLog");
            var infoLog = new NLog.Targets.FileTarget(AppName + "infoLog");
            var warningLog = new NLog.Targets.FileTarget(AppName + "warningLog");
            var errorLog = new NLog.Targets.FileTarget(AppName + "errorLog");
            var fatalLog = new NLog.Targets.FileTarget(AppName + "fatalLog");
            // Each target's file comes from the matching ILogFileSet property, so two levels share
            // a file only if the file set returns the same path for both.
            traceLog.FileName = LogFileSet.TraceLogFile;
            debugLog.FileName = LogFileSet.DebugLogFile;
            infoLog.FileName = LogFileSet.InfoLogFile;
            warningLog.FileName = LogFileSet.WarningLogFile;
            errorLog.FileName = LogFileSet.ErrorLogFile;
            fatalLog.FileName = LogFileSet.FatalLogFile;
            // Each target gets its own layout object; the error and fatal ones add an exception
            // element that the other four lack.
            var traceLayout = new NLog.Layouts.XmlLayout();
            var debugLayout = new NLog.Layouts.XmlLayout();
            var infoLayout = new NLog.Layouts.XmlLayout();
            var warningLayout = new NLog.Layouts.XmlLayout();
            var errorLayout = new NLog.Layouts.XmlLayout();
            var fatalLayout = new NLog.Layouts.XmlLayout();

            // Each entry is rendered as XML with one child element per item added here, in the
            // order added: time, message, then the context-based fields.
            traceLayout.Elements.Add(new NLog.Layouts.XmlElement("time", "${longdate}"));
            traceLayout.Elements.Add(new NLog.Layouts.XmlElement("message", "${message}"));
            // The class, method and methodParams elements read from the calling thread's mapped
            // diagnostics context, which the Write methods fill just before logging and blank
            // just after.
            traceLayout.Elements.Add(new NLog.Layouts.XmlElement("class", "${mdc:item=class}"));
            traceLayout.Elements.Add(new NLog.Layouts.XmlElement("method", "${mdc:item=method}"));
            traceLayout.Elements.Add(new NLog.Layouts.XmlElement("methodParams", "${mdc:item=methodParams}"));

            debugLayout.Elements.Add(new NLog.Layouts.XmlElement("time", "${longdate}"));
            debugLayout.Elements.Add(new NLog.Layouts.XmlElement("message", "${message}"));
            debugLayout.Elements.Add(new NLog.Layouts.XmlElement("class", "${mdc:item=class}"));
            debugLayout.Elements.Add(new NLog.Layouts.XmlElement("method", "${mdc:item=method}"));
            debugLayout.Elements.Add(new NLog.Layouts.XmlElement("methodParams", "${mdc:item=methodParams}"));

            infoLayout.Elements.Add(new NLog.Layouts.XmlElement("time", "${longdate}"));
            infoLayout.Elements.Add(new NLog.Layouts.XmlElement("message", "${message}"));
            infoLayout.Elements.Add(new NLog.Layouts.XmlElement("class", "${mdc:item=class}"));
            infoLayout.Elements.Add(new NLog.Layouts.XmlElement("method", "${mdc:item=method}"));
            infoLayout.Elements.Add(new NLog.Layouts.XmlElement("methodParams", "${mdc:item=methodParams}"));

            warningLayout.Elements.Add(new NLog.Layouts.XmlElement("time", "${longdate}"));
            warningLayout.Elements.Add(new NLog.Layouts.XmlElement("message", "${message}"));
            warningLayout.Elements.Add(new NLog.Layouts.XmlElement("class", "${mdc:item=class}"));
            warningLayout.Elements.Add(new NLog.Layouts.XmlElement("method", "${mdc:item=method}"));
            warningLayout.Elements.Add(new NLog.Layouts.XmlElement("methodParams", "${mdc:item=methodParams}"));

            errorLayout.Elements.Add(new NLog.Layouts.XmlElement("time", "${longdate}"));
            errorLayout.Elements.Add(new NLog.Layouts.XmlElement("message", "${message}"));
            // ${exception:format=tostring} renders the exception passed as in Log.Error(ex, msg),
            // using its ToString text with type, message and stack trace. For calls that pass no
            // exception it renders empty.
            errorLayout.Elements.Add(new NLog.Layouts.XmlElement("exception", "${exception:format=tostring}"));
            errorLayout.Elements.Add(new NLog.Layouts.XmlElement("class", "${mdc:item=class}"));
            errorLayout.Elements.Add(new NLog.Layouts.XmlElement("method", "${mdc:item=method}"));
            errorLayout.Elements.Add(new NLog.Layouts.XmlElement("methodParams", "${mdc:item=methodParams}"));

            fatalLayout.Elements.Add(new NLog.Layouts.XmlElement("time", "${longdate}"));
            fatalLayout.Elements.Add(new NLog.Layouts.XmlElement("message", "${message}"));
            fatalLayout.Elements.Add(new NLog.Layouts.XmlElement("exception", "${exception:format=tostring}"));
            fatalLayout.Elements.Add(new NLog.Layouts.XmlElement("class", "${mdc:item=class}"));
            fatalLayout.Elements.Add(new NLog.Layouts.XmlElement("method", "${mdc:item=method}"));
            fatalLayout.Elements.Add(new NLog.Layouts.XmlElement("methodParams", "${mdc:item=methodParams}"));

            traceLog.Layout = traceLayout;
            debugLog.Layout = debugLayout;
            infoLog.Layout = infoLayout;
            warningLog.Layout = warningLayout;
            errorLog.Layout = errorLayout;
            fatalLog.Layout = fatalLayout;

            // An existing configuration is extended rather than replaced, so targets and rules set
            // up elsewhere, or by an earlier instance, keep working.
            NLog.Config.LoggingConfiguration config;
            if (LogManager.Configuration == null)
                config = new NLog.Config.LoggingConfiguration();
            else
                config = LogManager.Configuration;
            // Min and max level are the same, so each rule passes exactly one level. A Warn entry
            // from this logger goes to the warning file only, not also to the error or info file.
            config.AddRule(LogLevel.Trace, LogLevel.Trace, traceLog, AppName + "*");
            config.AddRule(LogLevel.Debug, LogLevel.Debug, debugLog, AppName + "*");
            config.AddRule(LogLevel.Info, LogLevel.Info, infoLog, AppName + "*");
            config.AddRule(LogLevel.Warn, LogLevel.Warn, warningLog, AppName + "*");
            config.AddRule(LogLevel.Error, LogLevel.Error, errorLog, AppName + "*");
            config.AddRule(LogLevel.Fatal, LogLevel.Fatal, fatalLog, AppName + "*");
            // Assigning the configuration back activates it, which is required when it was freshly
            // created, and makes NLog re-evaluate existing loggers against the added rules.
            LogManager.Configuration = config;
        }

        #region Write

        /// <summary>
        /// Logs without touching the context, so the class, method and methodParams elements render
        /// whatever this thread's context holds. That is normally empty, because the other
        /// overloads blank those keys after logging.
        /// </summary>
        public void WriteFatal(string msg)
        {
            // FatalEnabled is this instance's own switch, checked before NLog's level filtering.
            // When it is off nothing is logged, even though the fatal rule still exists in the
            // configuration.
            if (FatalEnabled)
            {
                Log.Fatal(msg);
            }
        }

        /// <summary>
        /// Passes the exception to NLog so that the fatal layout's exception element is filled;
        /// class and method are left as the context holds them.
        /// </summary>
        public void WriteFatal(Exception ex, string msg)
        {
            if (FatalEnabled)
            {
                Log.Fatal(ex, msg);
            }
        }

        /// <summary>
        /// The context is kept per thread, so concurrent calls do not overwrite each other's
        /// class, method or parameter values before the message is rendered.
        /// </summary>
        public void WriteFatal(Exception ex, string msg, string methodParams)
        {
            // Only methodParams is set and then reset to empty; class and method come from the
            // thread's context as it stands.
            if (FatalEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Fatal(ex, msg);
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }

        /// <summary>
        /// Only class and method are set here, so methodParams keeps whatever value was last left
        /// in this thread's context.
        /// </summary>
        public void WriteFatal(string msg, string className, string methodName)
        {
            if (FatalEnabled)
            {
                // The keys are set before the call and blanked after it, so this one entry sees
                // the values and they do not leak into later entries on the same thread.
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                Log.Fatal(msg);
                // Blanking stores empty strings rather than removing the keys; the layout renders
                // an empty element either way.
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
            }
        }

        /// <summary>
        /// All three context keys are set and all three are blanked, so nothing is left behind for
        /// later calls on this thread.
        /// </summary>
        public void WriteFatal(string msg, string className, string methodName, string methodParams)
        {
            if (FatalEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Fatal(msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }

        public void WriteFatal(Exception ex, string msg, string className, string methodName)
        {
            if (FatalEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                Log.Fatal(ex, msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
            }
        }

        /// <summary>
        /// Same effect as the (Exception, string, string, string) overload above; only the
        /// positions of message and exception differ, so either call shape produces the same entry.
        /// </summary>
        public void WriteFatal(string msg, Exception ex, string className, string methodName)
        {
            if (FatalEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                Log.Fatal(ex, msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
            }
        }

        /// <summary>
        /// The fullest fatal form: exception, class, method and parameters all appear in the entry,
        /// and all three context keys are cleared afterwards.
        /// </summary>
        public void WriteFatal(Exception ex, string msg, string className, string methodName, string methodParams)
        {
            if (FatalEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Fatal(ex, msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }

        /// <summary>
        /// The error overloads mirror the fatal ones one for one. They are gated by ErrorEnabled
        /// and write to the error file, whose layout also has an exception element.
        /// </summary>
        public void WriteError(string msg)
        {
            if (ErrorEnabled)
            {
                Log.Error(msg);
            }
        }

        public void WriteError(Exception ex, string msg)
        {
            if (ErrorEnabled)
            {
                Log.Error(ex, msg);
            }
        }

        /// <summary>
        /// Sets only methodParams around the call; class and method render from the thread's
        /// current context.
        /// </summary>
        public void WriteError(Exception ex, string msg, string methodParams)
        {
            if (ErrorEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Error(ex, msg);
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }

        public void WriteError(string msg, string className, string methodName)
        {
            if (ErrorEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                Log.Error(msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
            }
        }


        public void WriteError(string msg, string className, string methodName, string methodParams)
        {
            if (ErrorEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Error(msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }

        /// <summary>
        /// Same effect as the overload that takes the message first; both log the exception
        /// together with class and method.
        /// </summary>
        public void WriteError(Exception ex, string msg, string className, string methodName)
        {
            if (ErrorEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                Log.Error(ex, msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
            }
        }

        public void WriteError(string msg, Exception ex, string className, string methodName)
        {
            if (ErrorEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                Log.Error(ex, msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
            }
        }

        public void WriteError(Exception ex, string msg, string className, string methodName, string methodParams)
        {
            if (ErrorEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Error(ex, msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }
        /// <summary>
        /// The info overloads have no exception forms, and the info layout has no exception element
        /// to show one.
        /// </summary>
        public void WriteInfo(string msg)
        {
            if (InfoEnabled)
            {
                Log.Info(msg);
            }
        }

        /// <summary>
        /// The two-argument form sets only methodParams; class and method render from whatever the
        /// thread's context holds.
        /// </summary>
        public void WriteInfo(string msg, string methodParams)
        {
            if (InfoEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Info(msg);
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }

        public void WriteInfo(string msg, string className, string methodName)
        {
            if (InfoEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                Log.Info(msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
            }
        }


        public void WriteInfo(string msg, string className, string methodName, string methodParams)
        {
            if (InfoEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Info(msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }

        /// <summary>
        /// The warn overloads follow the same pattern as the info ones. They are gated by
        /// WarnEnabled and write to the warning file.
        /// </summary>
        public void WriteWarn(string msg)
        {
            if (WarnEnabled)
            {
                Log.Warn(msg);
            }
        }

        public void WriteWarn(string msg, string methodParams)
        {
            if (WarnEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Warn(msg);
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }
        public void WriteWarn(string msg, string className, string methodName)
        {
            if (WarnEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                Log.Warn(msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
            }
        }


        public void WriteWarn(string msg, string className, string methodName, string methodParams)
        {
            if (WarnEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Warn(msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }

        /// <summary>
        /// The debug overloads follow the same pattern, gated by DebugEnabled.
        /// </summary>
        public void WriteDebug(string msg)
        {
            if (DebugEnabled)
            {
                Log.Debug(msg);
            }
        }

        public void WriteDebug(string msg, string methodParams)
        {
            if (DebugEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Debug(msg);
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }

        public void WriteDebug(string msg, string className, string methodName)
        {
            if (DebugEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                Log.Debug(msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
            }
        }


        public void WriteDebug(string msg, string className, string methodName, string methodParams)
        {
            if (DebugEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Debug(msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }

        /// <summary>
        /// Works as an alias for WriteDebug(msg): it is gated by DebugEnabled and the entry lands
        /// in the debug file.
        /// </summary>
        public void Write(string msg)
        {
            if (DebugEnabled)
            {
                Log.Debug(msg);
            }
        }

        /// <summary>
        /// The trace overloads are the ones TraceStart and TraceEnd end in; all of them are gated
        /// by TraceEnabled.
        /// </summary>
        public void WriteTrace(string msg)
        {
            if (TraceEnabled)
            {
                Log.Trace(msg);
            }
        }

        public void WriteTrace(string msg, string methodParams)
        {
            if (TraceEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                Log.Trace(msg);
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }

        public void WriteTrace(string msg, string className, string methodName)
        {
            if (TraceEnabled)
            {
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                Log.Trace(msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
            }
        }

        public void WriteTrace(string msg, string className, string methodName, string methodParams)
        {
            if (TraceEnabled)
            {
                // Setting methodParams first, unlike the other four-argument overloads, changes
                // nothing here: all three keys are in place before Log.Trace runs.
                NLog.MappedDiagnosticsContext.Set("methodParams", methodParams);
                NLog.MappedDiagnosticsContext.Set("class", className);
                NLog.MappedDiagnosticsContext.Set("method", methodName);
                Log.Trace(msg);
                NLog.MappedDiagnosticsContext.Set("class", "");
                NLog.MappedDiagnosticsContext.Set("method", "");
                NLog.MappedDiagnosticsContext.Set("methodParams", "");
            }
        }



        #endregion

        #region Trace

        /// <summary>
        /// Turns each argument into text, joins the results with "|" and writes an END trace entry
        /// through the string overload. Example: {5, null, "x"} gives methodParams "5|NULL|x", and
        /// an empty array gives "". A null array makes the foreach throw; the outer catch turns
        /// that into an error entry, and no trace entry is written.
        /// </summary>
        public void TraceEnd(string className, string methodName, object[] parameters)
        {
            // Checked up front, so the ToString calls and string building are skipped when tracing
            // is off. The string overload checks TraceEnabled again through WriteTrace.
            if (TraceEnabled)
            {
                try
                {
                    StringBuilder sb = new StringBuilder("");
                    bool first = true;

                    foreach (var param in parameters)
                    {
                        string theParam = "";

                        // A null argument is written as the text NULL, so it cannot be told apart
                        // from an argument whose ToString returns "NULL".
                        if (param == null)
                        {
                            theParam = "NULL";
                        }
                        else
                        {
                            // ToString runs the argument's own code and can throw. The argument
                            // then becomes UNABLE_TO_CONVERT, and the remaining arguments are
                            // still processed.
                            try
                            {
                                theParam = param.ToString();
                            }
                            catch (Exception e)
                            {
                                // This report goes to the error file, if ErrorEnabled is on, and
                                // not to the trace file. The two-argument WriteError sets no
                                // context, so class and method appear only in the message text.
                                theParam = "UNABLE_TO_CONVERT";
                                WriteError(e, "Unable to convert a parameter to string " + className + "." + methodName);
                            }
                        }

                        // Every value after the first gets a "|" in front of it, even when the
                        // first is empty: {"", "a"} gives "|a".
                        if (first)
                        {
                            sb.Append(theParam);
                            first = false;
                        }
                        else
                        {
                            sb.Append("|" + theParam);
                        }
                    }

                    // The string overload writes the fixed message END, with the joined text as
                    // methodParams.
                    TraceEnd(className, methodName, sb.ToString());
                }
                catch (Exception ex)
                {
                    // Any other failure, including a null parameters array, is reported as an
                    // error and no trace entry is written.
                    WriteError(ex, "Unable to trace with object list: " + className + "." + methodName);
                }
            }
        }

        /// <summary>
        /// Uses the same joining as TraceEnd(object[]) but ends in a START entry. The loop is
        /// written out twice, so a format change has to be made in both methods for START and END
        /// entries to match.
        /// </summary>
        public void TraceStart(string className, string methodName, object[] parameters)
        {
            if (TraceEnabled)
            {
                try
                {
                    StringBuilder sb = new StringBuilder("");
                    bool first = true;

                    foreach (var param in parameters)
                    {
                        string theParam = "";

                        if (param == null)
                        {
                            theParam = "NULL";
                        }
                        else
                        {
                            try
                            {
                                theParam = param.ToString();
                            }
                            catch (Exception e)
                            {
                                theParam = "UNABLE_TO_CONVERT";
                                WriteError(e, "Unable to convert a parameter to string " + className + "." + methodName);
                            }
                        }

                        if (first)
                        {
                            sb.Append(theParam);
                            first = false;
                        }
                        else
                        {
                            sb.Append("|" + theParam);
                        }
                    }

                    TraceStart(className, methodName, sb.ToString());
                }
                catch (Exception ex)
                {
                    WriteError(ex, "Unable to trace with object list: " + className + "." + methodName);
                }
            }
        }

        /// <summary>
        /// Writes the message START with class and method; methodParams renders from whatever this
        /// thread's context holds.
        /// </summary>
        public void TraceStart(string className, string methodName)
        {
            WriteTrace("START", className, methodName);
        }

        /// <summary>
        /// START with parameters; all three context keys are set for the entry and then cleared.
        /// </summary>
        public void TraceStart(string className, string methodName, string methodParams)
        {
            WriteTrace("START", className, methodName, methodParams);
        }

        /// <summary>
        /// END counterpart of TraceStart(className, methodName); methodParams again comes from the
        /// thread's context.
        /// </summary>
        public void TraceEnd(string className, string methodName)
        {
            WriteTrace("END", className, methodName);
        }

        /// <summary>
        /// END counterpart of TraceStart with parameters, and the target of the array form of
        /// TraceEnd.
        /// </summary>
        public void TraceEnd(string className, string methodName, string methodParams)
        {
            WriteTrace("END", className, methodName, methodParams);
        }

        #endregion

        #region EnableDisableLogging

        /// <summary>
        /// All six switches start on, and each applies only to this instance. NLog itself still
        /// accepts every level through the rules added in ConfigureLogging.
        /// </summary>
        private bool TraceEnabled = true;
        private bool DebugEnabled = true;
        private bool InfoEnabled = true;
        private bool WarnEnabled = true;
        private bool ErrorEnabled = true;
        private bool FatalEnabled = true;
        /// <summary>
        /// Levels are switched in fixed pairs: this class offers no way to turn trace off while
        /// leaving debug on.
        /// </summary>
        public void EnableDebugAndTraceLogging()
        {
            TraceEnabled = true;
            DebugEnabled = true;
        }

        public void DisableDebugAndTraceLogging()
        {
            TraceEnabled = false;
            DebugEnabled = false;
        }

        /// <summary>
        /// Info and warning are switched together, as are error and fatal below.
        /// </summary>
        public void EnableInfoAndWarningLogging()
        {
            InfoEnabled = true;
            WarnEnabled = true;
        }

        public void DisableInfoAndWarningLogging()
        {
            InfoEnabled = false;
            WarnEnabled = false;
        }

        public void EnableErrorAndFatalLogging()
        {
            ErrorEnabled = true;
            FatalEnabled = true;
        }

        public void DisableErrorAndFatalLogging()
        {
            ErrorEnabled = false;
            FatalEnabled = false;
        }

        /// <summary>
        /// Reports this instance's DebugEnabled flag and does not consult NLog's level settings.
        /// Trace and debug are only ever switched together, so the result also tells whether trace
        /// is on.
        /// </summary>
        public bool IsDebugEnabled()
        {
            if (DebugEnabled)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reflects InfoEnabled. Because info and warning are only switched together, it also tells
        /// whether warnings are on.
        /// </summary>
        public bool IsInfoEnabled()
        {
            if (InfoEnabled)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
