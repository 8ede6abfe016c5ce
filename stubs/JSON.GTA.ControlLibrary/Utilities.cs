// Stand-in for the host program's utilities (JSON.GTA.Utilities), which can't be had:
// only the types and members the plug-in uses, with just enough behaviour for it to run.
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace JSON.GTA.Utilities
{
    public class ThreadProxyCallbackResult
    {
        public ThreadProxyCallbackResult(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; private set; }

        public bool HasError
        {
            get { return Error != null; }
        }
    }

    // Runs an action on a worker thread, then the callback, if any, back on the caller's dispatcher.
    public static class ThreadProxy
    {
        public static void Execute<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2, Action<ThreadProxyCallbackResult> callback, object state)
        {
            Execute(() => action(arg1, arg2), callback, state);
        }

        public static void Execute(Action action, Action<ThreadProxyCallbackResult> callback, object state)
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Exception error = null;
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                if (callback != null)
                    dispatcher.BeginInvoke(callback, new ThreadProxyCallbackResult(error));
            });
        }
    }

    public static class WebUtility
    {
        public static void OpenUrl(string url)
        {
            Process.Start(url);
        }
    }

    public static class ApplicationExt
    {
        public static bool IsUIThread(Application application)
        {
            return application.Dispatcher.CheckAccess();
        }
    }
}
