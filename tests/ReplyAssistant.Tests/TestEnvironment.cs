using System;
using System.IO;
using System.Runtime.InteropServices;
using HarmonyLib;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook.InMemory;
using rad.ReplyAssistant.Core;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Tools;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Xunit;

// The tests share process-wide state (RadPaths, the one container), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReplyAssistant.Tests
{
    /// <summary>
    /// A folder of the test's own for Data.sdf, a fresh container and a database made from the
    /// project's scripts, registered as ApplicationManager.PreInitialize registers them (that
    /// method itself names the WPF windows, so it cannot run under Mono).
    /// </summary>
    public sealed class TestEnvironment : IDisposable
    {
        static TestEnvironment()
        {
            ComRelease.Patch();
        }

        public TestEnvironment()
        {
            Folder = Path.Combine(Path.GetTempPath(), "ReplyAssistant.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            RadPaths.CommonApplicationDataFolder = Folder;

            DependencyManager.Current.Reset();
            var container = DependencyManager.Container;
            container.RegisterUnityResolvers();
            Database = new DatabaseManager();
            Database.ConnectToDatabase();
            container.RegisterInstance(Database);
            var namesCache = new NamesCache();
            namesCache.LoadCache();
            Outlook = new InMemoryApplication("Eva Example", "eva@example.com");
            container.RegisterInstance<Application>(Outlook);
            container.RegisterInstance(namesCache);
            container.RegisterType<IDatabaseContext>(new TransientLifetimeManager(),
                new InjectionFactory(x => Database.CreateDatabaseContext()));
            container.RegisterType<LanguageDetector>(new ContainerControlledLifetimeManager());
            container.RegisterType<EmailAnalyzer>(new ContainerControlledLifetimeManager());
            container.RegisterType<NameHelper>(new ContainerControlledLifetimeManager());
            container.RegisterType<TemplateService>(new ContainerControlledLifetimeManager());
            container.RegisterType<GreetingHelper>(new ContainerControlledLifetimeManager());
            container.RegisterType<EmailService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ActionQueue>(new ContainerControlledLifetimeManager());
            container.RegisterType<MailItemTracker>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISettingsService, SettingsService>(new ContainerControlledLifetimeManager());
        }

        public string Folder { get; }

        public InMemoryApplication Outlook { get; }

        public DatabaseManager Database { get; }

        public T Resolve<T>()
        {
            return DependencyManager.Container.Resolve<T>();
        }

        public IDatabaseContext Context()
        {
            return DependencyManager.Container.Resolve<IDatabaseContext>();
        }

        public void Dispose()
        {
            Database.CloseDatabaseConnection();
            DependencyManager.Current.Reset();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// The project releases the Outlook objects it holds with Marshal.ReleaseComObject. In the tests
    /// the in-memory Outlook's plain objects stand for those COM objects, and Mono's Marshal throws
    /// for anything that is not a COM object; this prefix makes the release a no-op for them (0
    /// references left), as it would be for a released COM object.
    /// </summary>
    internal static class ComRelease
    {
        /// <summary>
        /// Called once, from TestEnvironment's static constructor.
        /// </summary>
        public static void Patch()
        {
            var harmony = new Harmony("ReplyAssistant.Tests.ComRelease");
            var prefix = new HarmonyMethod(typeof(ComRelease), nameof(Prefix));
            harmony.Patch(AccessTools.Method(typeof(Marshal), nameof(Marshal.ReleaseComObject)), prefix);
            harmony.Patch(AccessTools.Method(typeof(Marshal), nameof(Marshal.FinalReleaseComObject)), prefix);
        }

        private static bool Prefix(object o, ref int __result)
        {
            if (o != null && !Marshal.IsComObject(o))
            {
                __result = 0;
                return false;
            }
            return true;
        }
    }
}
