using Unity;
using Unity.Lifetime;

namespace rad.ReplyAssistant.Core.Tools
{
    /// <summary>
    /// Registrations that must be in place before anything is resolved from the container.
    /// </summary>
    public static class UnityResolvers
    {
        /// <summary>
        /// Some consumers take the settings service as the concrete SettingsService (to reach its
        /// SettingChanged event), others as ISettingsService. Registering the concrete type as
        /// one shared instance first makes the later ISettingsService mapping resolve to that same
        /// instance, so a value set through either name raises the event the other one listens to.
        /// </summary>
        public static IUnityContainer RegisterUnityResolvers(this IUnityContainer container)
        {
            return container.RegisterType<SettingsService>(new ContainerControlledLifetimeManager());
        }
    }
}
