// Stand-in for Microsoft.Shell's SingleInstance (own code written from this project's callers): one process per name via a named Mutex.
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        static Mutex singleInstanceMutex;

        /// <summary>
        /// 只有第一个持有 uniqueName 的进程得到 true。
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            bool firstInstance;
            singleInstanceMutex = new Mutex(true, uniqueName, out firstInstance);
            return firstInstance;
        }

        public static void Cleanup()
        {
            singleInstanceMutex.ReleaseMutex();
            singleInstanceMutex.Close();
        }
    }
}
