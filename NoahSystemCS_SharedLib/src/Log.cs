/*
 * Wraps one log4net logger behind static methods, so callers log without holding an ILog. Each
 * level method and IsXxxEnabled property forwards straight to that logger. The empty subclasses
 * here and in namespace l add nothing: static members are inherited, so the same calls work
 * through the other type names.
 */
namespace log4net
{
    using System;

    /// <summary>
    /// The product's one logger. The parts reach it as log4net.log, log4net.Log, log4net.l.log,
    /// log4net.il.log, l.log, log.Log or, after a using of those namespaces, as plain log.
    /// </summary>
    public class log
    {
        /// <summary>
        /// Created once, when the class is first used. Every wrapper below and every subclass
        /// shares this one instance, so the level set for that logger name applies to all of them.
        /// </summary>
        public static readonly ILog Log = LogManager.GetLogger("Noah");

        public static bool IsDebugEnabled { get { return Log.IsDebugEnabled; } }
        public static bool IsInfoEnabled { get { return Log.IsInfoEnabled; } }
        public static bool IsWarnEnabled { get { return Log.IsWarnEnabled; } }
        public static bool IsErrorEnabled { get { return Log.IsErrorEnabled; } }

        public static void Debug(object message, Exception exception = null) { Log.Debug(message, exception); }
        public static void DebugFormat(string format, params object[] args) { Log.DebugFormat(format, args); }
        public static void Info(object message, Exception exception = null) { Log.Info(message, exception); }
        public static void InfoFormat(string format, params object[] args) { Log.InfoFormat(format, args); }
        public static void Warn(object message, Exception exception = null) { Log.Warn(message, exception); }
        public static void WarnFormat(string format, params object[] args) { Log.WarnFormat(format, args); }
        public static void Error(object message, Exception exception = null) { Log.Error(message, exception); }
        public static void ErrorFormat(string format, params object[] args) { Log.ErrorFormat(format, args); }
        public static void Fatal(object message, Exception exception = null) { Log.Fatal(message, exception); }
    }

    public class Log : log { }

    namespace l { public class log : log4net.log { } }

    namespace il { public class log : log4net.log { } }
}

namespace l
{
    public class log : log4net.log { }
}
