/*
 * Writes each log message to the console on its own line.
 */
using HTTPServerLib;
using System;

namespace CyraRia.WebService
{
    public class ConsoleLogger : ILogger
    {
        public void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
