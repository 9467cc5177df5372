/*
 * Sets up one shared MvvmLight SimpleIoc container for the whole application. The constructor
 * points the CommonServiceLocator facade at SimpleIoc.Default, registers six view models by their
 * concrete types, and registers the services as interface-to-implementation pairs. Cleanup wipes
 * that container again. All registrations go to the process-wide default instance, so every
 * locator object shares them.
 */
using CommonServiceLocator;
using MPO_Editor.ViewModels.Browser;
using MPO_Editor.ViewModels.Editor;
using MPO_Editor.ViewModels.Home;
using MPO_Editor.ViewModels.Settings;
using MPO_Editor.ViewModels.StereoImageCreator;
using MPO_Editor.ViewModels.Viewer;
using MPO_Editor.Services.Settings;
using MPO_Editor.Services.Content;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.Notification;
using MPO_Editor.Services.Histogram;
using MPO_Editor.Services.Analysis;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.Loading;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.Services.SecureStartup;

namespace MPO_Editor.Utils.VMLocator
{
    public class ViewModelLocator
    {
       public  ViewModelLocator()
        {
            // Makes ServiceLocator.Current resolve through SimpleIoc.Default, so code that asks
            // the CommonServiceLocator facade gets the same instances registered below.
            ServiceLocator.SetLocatorProvider(() => GalaSoft.MvvmLight.Ioc.SimpleIoc.Default);

            //VM Locator Bindings
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<HomeViewModel>();
            // Registering does not construct anything: SimpleIoc builds each type on its first
            // request and then hands back that cached instance, so a view model may depend on
            // services registered later in this constructor.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<EditorViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<BrowserViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<SettingsViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ViewerViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<StereoImageCreatorViewModel>();

            // Service Bindings
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ISettingsService, SettingsService>();
            // Each pair maps an interface to its implementation, so resolving the interface yields
            // the shared implementation instance.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<IContentService, ContentService>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<IAlerterService, AlerterService>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<INotificationService, NotificationService>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<IHistogramService, HistogramService>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ISharpnesAnalysis, SharpnesAnalysis>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<IEffectsHistoryService, EffectsHistoryService>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<IEffectsProviderService, EffectsProviderService>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ILoadingOverlayService, LoadingOverlayService>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<IParalaxService, ParalaxService>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<IAutoHideService, AutoHideService>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<IStereoCursorService, StereoCursorService>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ISecureStartupService, SecureStartupService>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ICloneHistoryService, CloneHistoryService>();
        }
        public void Cleanup()
        {
            // Clears every registration and cached instance in the default container for all of
            // its users; anything resolved afterwards must be registered again first.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Reset();
        }
    }
}
