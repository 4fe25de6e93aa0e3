using NLog;
using rad.ReplyAssistant.Core.Logging;
using Unity;
using Unity.Lifetime;
using Unity.Injection;
using rad.ReplyAssistant.Core.Email;

namespace rad.ReplyAssistant.Core.Tools
{
    /// <summary>
    /// Process-wide holder of one Unity container; every caller of Current shares the same
    /// registrations.
    /// </summary>
    public class DependencyManager
    {
        /// <summary>
        /// Volatile so that the unlocked null check in Current never sees a partly constructed
        /// instance.
        /// </summary>
        static volatile DependencyManager instance;
        static readonly object lck = new object();
        public static DependencyManager Current
        {
            get
            {
                if (instance == null)
                {
                    lock (lck)
                    {
                        // Checked again under the lock because another thread may have created the
                        // instance between the first check and taking the lock.
                        if (instance == null)
                        {
                            instance = new DependencyManager();
                        }
                    }
                }
                return instance;
            }
        }
        UnityContainer container;

        /// <summary>
        /// The shared container itself, for callers that use Unity's own registration and
        /// resolution methods. After Reset this returns the new, empty container.
        /// </summary>
        public static IUnityContainer Container
        {
            get { return Current.container; }
        }

        private DependencyManager()
        {
            Reset();
        }

        /// <summary>
        /// Swaps in an empty container, so earlier registrations and the singletons held by the old
        /// container can no longer be reached through this class.
        /// </summary>
        public void Reset()
        {
            container = new UnityContainer();
        }

        public void BuildUp<T>(T instance)
        {
            instance = container.BuildUp<T>(instance);
        }
        public void RegisterInstance<T>(T instance)
        {
            container.RegisterInstance<T>(instance);
        }
        public void RegisterType<T>(
            ITypeLifetimeManager lifetimeManager,
            params InjectionMember[] injectionMembers)
        {
            container.RegisterType<T>(lifetimeManager, injectionMembers);
        }
        public void RegisterType<TFrom, TTo>(
           ITypeLifetimeManager lifetimeManager,
           params InjectionMember[] injectionMembers
           )
        {
            // A null name makes this the default mapping for TFrom; registering TFrom again
            // replaces it.
            ((IUnityContainer)container).RegisterType(typeof(TFrom), typeof(TTo), null, lifetimeManager, injectionMembers);
        }
        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }
        public void Teardown(object o)
        {
            // Unity 5 has no teardown step: BuildUp keeps no per-object state in the container,
            // so there is nothing to release here.
        }
    }
}
