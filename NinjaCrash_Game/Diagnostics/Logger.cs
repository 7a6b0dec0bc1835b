namespace NinjaCrash.Diagnostics
{
    #region Using Statements
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    #endregion


    #region Public Enums

    /// <summary>
    /// Defines severity levels for logging.
    /// </summary>
    public enum DiagnosticLevel
    {
        /// <summary>
        /// Indicates that a fatal event has occurred. A fatal event means that execution cannot continue.
        /// </summary>
        Fatal,
        

        /// <summary>
        /// Indicates that an error has occurred. An error means that execution can continue but this
        /// failure may make continuation difficult or impossible.
        /// </summary>
        Error,
        

        /// <summary>
        /// Indicates that unexpected problems have occurred. Warnings means that execution can continue,
        /// and continuation should not be affected.
        /// </summary>
        Warn,
        

        /// <summary>
        /// Indicates that significant events in the flow of program execution have occurred. Information
        /// messages represent events that are direct results of expected and correct execution, and
        /// do not represent any errors.
        /// </summary>
        Info,
        

        /// <summary>
        /// Indicates that information should be logged for debugging purposes. Debug messages represent
        /// redundant information about the flow of execution within a block of code that facilitate
        /// better locating errors.
        /// </summary>
        Debug
    }
    #endregion


    #region public static class Logger

    /// <summary>
    /// Defines logging facilities.
    /// </summary>
    public static class Logger
    {
        // The writer for logging, which writes to memory.
        private static readonly StringWriter DebugWriter = new StringWriter();
        

        /// <summary>
        /// Outputs an exception to the specified writer.
        /// </summary>
        public static void WriteLine(TextWriter writer, Exception e)
        {
            // The full type name includes the namespace, so same-named exceptions stay
            // distinguishable.
            string eType = e.GetType().FullName;

            // Exception has no real properties, so "message" is a confusing label.
            if (e.Message == null)
            {
                // Without a message only the type and stack trace are written.
                writer.WriteLine("{0}\r\n{1}", eType, e.StackTrace);
            }
            else
            {
                writer.WriteLine("{0}: {1}\r\n{2}", eType, e.Message, e.StackTrace);
            }

            // Inner exceptions are written recursively, each under its own header, with the
            // innermost last.
            if (e.InnerException != null)
            {
                writer.WriteLine("inner exception:");
                WriteLine(writer, e.InnerException);
            }
        } // WriteLine(TextWriter, Exception)


        /// <summary>
        /// Logs an exception and discards the log string.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Log(DiagnosticLevel level, string message, Exception e)
        {
            // Calls to this method, including evaluation of their arguments, are removed unless
            // DEBUG is defined.
            StringBuilder sb;
            // The writer is static and reused by every call, so concurrent calls must not
            // interleave their output or their buffer resets.
            lock (DebugWriter)
            {
                // Get the string builder backing the underlying StringWriter.
                sb = DebugWriter.GetStringBuilder();

                // Remove everything in the StringBuilder.
                sb.Remove(0, sb.Length);

                // The level is upper-cased and padded to seven characters. "[ERROR]" fills all
                // seven, so "[WARN]" gets one trailing space and messages line up.
                string levelTag = string.Format("[{0}]", level).ToUpper();
                DateTime now = DateTime.Now;
                // Milliseconds follow a colon rather than a dot.
                string dateStamp = now.ToString("yyyy/MM/dd HH:mm:ss:fff");
                DebugWriter.WriteLine("{0,-7} {1} {2}",
                    levelTag,
                    dateStamp,
                    message);

                if (e != null)
                {
                    // The exception is printed with 0 indentation.
                    WriteLine(DebugWriter, e);
                }

                string result = sb.ToString();
                // Drops the single line break left by the last WriteLine, whether it is "\r\n" or
                // "\n".
                if (result.EndsWith("\r\n"))
                {
                    result = result.Substring(0, result.Length - 2);
                }
                else if (result.EndsWith("\n"))
                {
                    result = result.Substring(0, result.Length - 1);
                }
            }
        } // Log(DiagnosticLevel, string, Exception)


        /// <summary>
        /// Accepts a log entry with the specified severity level and discards it.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Log(DiagnosticLevel level, string message)
        {
        } // Log(DiagnosticLevel, string)

    } // Logger
    #endregion
}
