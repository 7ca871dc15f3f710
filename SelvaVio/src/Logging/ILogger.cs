/*
 * Declares the logging contract callers use: six severity families (trace, debug, info, warn,
 * error, fatal) plus start and end markers for method tracing. Each family is overloaded by how
 * much context the caller supplies, from a bare message up to message, class name, method name and
 * a parameter string. Only the error and fatal families accept an Exception, so exception details
 * can reach just those two levels. The interface holds no state and sets no call order; all
 * behaviour lies with the implementing class.
 */
using System;

namespace SelvaVio.Logging
{
    /// <summary>
    /// Interface for all logger methods.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Start and end markers take the same three argument shapes, so a caller can pass
        /// identical context to both; parameters come either as an object array or as an already
        /// formatted string.
        /// </summary>
        void TraceEnd(string className, string methodName);
        void TraceEnd(string className, string methodName, object[] parameters);
        void TraceEnd(string className, string methodName, string methodParams);

        void TraceStart(string className, string methodName);
        void TraceStart(string className,  string methodName, object[] parameters);
        void TraceStart(string className, string methodName, string methodParams);

        void WriteDebug(string msg);
        void WriteDebug(string msg, string methodParams);
        void WriteDebug(string msg, string className, string methodName);
        void WriteDebug(string msg, string className, string methodName, string methodParams);

        void WriteError(Exception ex, string msg);
        void WriteError(Exception ex, string msg, string methodParams);
        void WriteError(Exception ex, string msg, string className, string methodName);
        /// <summary>
        /// Same parameter types as the overload above with message and exception swapped, so either
        /// argument order compiles.
        /// </summary>
        void WriteError(string msg, Exception ex, string className, string methodName);
        void WriteError(Exception ex, string msg, string className, string methodName, string methodParams);
        void WriteError(string msg);
        void WriteError(string msg, string className, string methodName);
        void WriteError(string msg, string className, string methodName, string methodParams);

        void WriteFatal(Exception ex, string msg);
        void WriteFatal(Exception ex, string msg, string methodParams);
        void WriteFatal(Exception ex, string msg, string className, string methodName);
        void WriteFatal(string msg, Exception ex, string className, string methodName);
        void WriteFatal(Exception ex, string msg, string className, string methodName, string methodParams);
        void WriteFatal(string msg);
        void WriteFatal(string msg, string className, string methodName);
        void WriteFatal(string msg, string className, string methodName, string methodParams);

        void WriteInfo(string msg);
        void WriteInfo(string msg, string methodParams);
        void WriteInfo(string msg, string className, string methodName);
        void WriteInfo(string msg, string className, string methodName,
            string methodParams);

        void WriteTrace(string msg);
        void WriteTrace(string msg, string methodParams);
        void WriteTrace(string msg, string className, string methodName);
        void WriteTrace(string msg, string className, string methodName, string methodParams);

        void WriteWarn(string msg);
        void WriteWarn(string msg, string methodParams);
        void WriteWarn(string msg, string className, string methodName);
        void WriteWarn(string msg, string className, string methodName, string methodParams);
    }
}
