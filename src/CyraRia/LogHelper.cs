/*
 * Writes information lines, errors, and exceptions with their stack traces through log4net,
 * appending them to log/CyraRia.log under YunApi.Mdir. The logger is built once, by the static
 * field initializer, so the log path is fixed from whatever YunApi.Mdir holds at that moment.
 * Program.Main and the test fixture both set Mdir before anything logs. MinimalLock opens the file
 * only for each write.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using System;
using System.IO;

namespace CyraRia
{
    /// <summary>
    /// 日志帮助类：通过 log4net 写入 YunApi.Mdir 下的 log/CyraRia.log
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// The initializer runs before this field is first used, so a later change to YunApi.Mdir
        /// does not move the log file.
        /// </summary>
        private static readonly ILog log = CreateLog();

        private static ILog CreateLog()
        {
            FileAppender appender = new FileAppender
            {
                File = Path.Combine(YunApi.Mdir, "log", "CyraRia.log"),
                AppendToFile = true,
                LockingModel = new FileAppender.MinimalLock(),
                Layout = new PatternLayout("%date [%thread] %-5level - %message%newline"),
            };
            // log4net applies the property values set above only when ActivateOptions is called;
            // without it the appender would not open the file.
            appender.ActivateOptions();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(LogHelper).Assembly), appender);
            return LogManager.GetLogger(typeof(LogHelper));
        }

        public static void WriteLog(string info)
        {
            // The layout pads the level to five characters, so an info line reads "... INFO  -
            // message" with two spaces before the dash.
            log.Info(info);
        }

        public static void WriteError(string info)
        {
            log.Error(info);
        }

        /// <summary>
        /// 记录异常
        /// </summary>
        public static void LogRecord(this Exception ex)
        {
            // Used as ex.LogRecord(); passing the exception lets log4net append its type and stack
            // trace after the message.
            log.Error(ex.Message, ex);
        }
    }
}
