using CommonServiceLocator;

namespace MPO_Editor.Services.ServiceManager
{
    /// <summary>
    /// Hands out the shared service instances that <see cref="Utils.VMLocator.ViewModelLocator"/>
    /// registers; throws when the type is not registered.
    /// </summary>
    public static class ServiceManager
    {
        public static T Resolve<T>()
        {
            return ServiceLocator.Current.GetInstance<T>();
        }
    }
}
