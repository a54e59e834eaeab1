// Stand-in for the logging class of the maker's common library Lx.CSharp.Common, which no package
// registry serves. It holds only the member that VelreTia calls and writes to standard error.
using System;

namespace Lx.CSharp.Common.Log
{
    /// <summary>
    /// 日志
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Writes the exception, with its type, message and stack trace, to standard error.
        /// </summary>
        /// <param name="exception">异常</param>
        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }
}
