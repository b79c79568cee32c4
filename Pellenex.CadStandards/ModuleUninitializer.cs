namespace ModuleShutdown
{
    using System;
    using System.Security;
    using System.Security.Permissions;
    using System.Collections;
    using System.Runtime.ConstrainedExecution;
    using System.Runtime.CompilerServices;
    using System.Threading;

    /// <summary>
    /// The class responsible for singleton initialisation
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        // lock synchronises all access to the singleton
        private static object @lock;

        // the singleton variable
        internal static ModuleUninitializer _ModuleUninitializer;

        /// <summary>
        /// The lock is created before the instance, because the instance's constructor subscribes
        /// to the exit events and AddHandler needs both.
        /// </summary>
        [SecurityCritical]
        static ModuleUninitializer()
        {
            @lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        /// <summary>
        /// Constructor for obtaining the instance
        /// </summary>
        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // ensure we get informed about unloading appdomain
            EventHandler handler = SingletonDomainUnload;
            // Handlers are never popped. A handler therefore runs once for each of these events
            // that fires, and it must tolerate a second call.
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        /// <summary>
        /// An internal method to add the handler to the handler stack
        /// </summary>
        /// <param name="handler">The handler to be added</param>
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool tookLock = false;
            // The lock is taken through the ref flag, so the finally block exits the monitor only
            // when it was actually entered.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref tookLock);
                // The handler is prepared now so it can run during unload without first being
                // compiled.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (tookLock)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        /// <summary>
        /// Invokes every registered handler when the AppDomain unloads or the process exits
        /// </summary>
        /// <param name="source">The source</param>
        /// <param name="arguments">Any arguments to be passed (event)</param>
        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool tookLock = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref tookLock);
                // A Stack enumerates from the top, so handlers run last-added first. If one
                // throws, the rest do not run, and the exception leaves this method after the lock
                // is released.
                IEnumerator enumerator = GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        EventHandler handler = (EventHandler)enumerator.Current;
                        handler(source, arguments);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (tookLock)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}
