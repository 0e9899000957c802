/*
 * The three trace methods differ only in the level, 1 to 3, that they pass to Write, which sends
 * one line per call to the trace listeners.
 */
using System.Diagnostics;
using System.IO;
using Ixvera.Dorronex.Sheela.Lib.IFaces;

namespace Ixvera.Dorronex.Sheela.Lib.Logging
{
    /// <summary>
    /// The default logger: writes each trace through System.Diagnostics.Trace with its level and
    /// where it was called from.
    /// </summary>
    internal class TraceLogger : ILogger
    {
        public void Trace1(string info, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
        {
            Write(1, info, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Trace2(string info, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
        {
            Write(2, info, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Trace3(string info, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
        {
            Write(3, info, memberName, sourceFilePath, sourceLineNumber);
        }

        private static void Write(int level, string info, string memberName, string sourceFilePath, int sourceLineNumber)
        {
            Trace.WriteLine($"{Defines.ModuleName} {level} {Path.GetFileName(sourceFilePath)}:{sourceLineNumber} {memberName}: {info}");
        }
    }
}
