/*
 * Holds one process-wide ILogger: SetLogger installs a chosen implementation once, and otherwise
 * Instance creates a TraceLogger on first read under a double-checked lock.
 */
using Ixvera.Dorronex.Sheela.Lib.IFaces;

namespace Ixvera.Dorronex.Sheela.Lib.Logging
{
    public class Logger
    {
        private static volatile ILogger instance;
        private static object syncRoot = new object();

        private Logger() { }

        public static void SetLogger(ILogger impl)
        {
            // Any second call throws, including one made after Instance has already filled in the
            // default TraceLogger.
            if (instance != null)
                throw new System.InvalidOperationException();

            instance = impl;
        }

        public static ILogger Instance
        {
            get 
            {
                if (instance == null) 
                {
                    lock (syncRoot) 
                    {
                        if (instance == null) 
                            instance = new TraceLogger();
                    }
                }

                return instance;
            }
        }
    }
}
