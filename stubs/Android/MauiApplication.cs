// Stand-in for MAUI's Android host (MauiApplication, MauiAppCompatActivity). On a phone Android creates
// the application, which builds the MAUI app, then the activity, which opens the app's window. Here
// the same happens on the stand-in phone (Phone.cs), with headless handlers in place of Android views.
using Android.Runtime;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;
using PhoneStandIn;

namespace Microsoft.Maui;

public abstract class MauiApplication
{
    protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
    {
        Current = this;
    }

    public static MauiApplication Current { get; private set; }

    public IServiceProvider Services { get; private set; }

    public IApplication Application { get; private set; }

    protected abstract MauiApp CreateMauiApp();

    /// <summary>Puts the phone's services in place, then builds the app on the UI thread.</summary>
    public virtual void OnCreate()
    {
        Phone.Start(GetType().Assembly);
        Phone.Ui.Send(_ =>
        {
            var app = CreateMauiApp();
            Services = app.Services;
            Application = Services.GetRequiredService<IApplication>();
        }, null);
    }
}

public class MauiAppCompatActivity
{
    /// <summary>The window the activity shows.</summary>
    public Window Window { get; private set; }

    /// <summary>Opens the app's window with headless handlers, as the activity does on a phone.</summary>
    public virtual void OnCreate()
    {
        Phone.Ui.Send(_ =>
        {
            var context = new MauiContext(new AlertServices(MauiApplication.Current.Services));
            Window = (Window)MauiApplication.Current.Application.CreateWindow(new ActivationState(context));
            var handler = new HeadlessWindowHandler();
            handler.SetMauiContext(context);
            Window.Handler = handler;
            Attach(Window.Page, context);
            ((IWindow)Window).Created();
            ((IWindow)Window).Activated();
        }, null);
    }

    static void Attach(Page page, IMauiContext context)
    {
        if (page == null || page.Handler != null) return;
        ElementHandler handler = page is NavigationPage ? new HeadlessNavigationHandler() : new HeadlessPageHandler();
        handler.SetMauiContext(context);
        page.Handler = (IViewHandler)handler;
    }

    sealed class HeadlessWindowHandler : WindowHandler
    {
        protected override object CreatePlatformElement() => new object();
    }

    sealed class HeadlessPageHandler : PageHandler
    {
        protected override object CreatePlatformView() => new object();
    }

    /// <summary>Finishes each navigation at once, giving the pages on the stack their handlers.</summary>
    sealed class HeadlessNavigationHandler : NavigationViewHandler
    {
        static readonly CommandMapper<IStackNavigationView, NavigationViewHandler> Commands = new(CommandMapper)
        {
            [nameof(IStackNavigation.RequestNavigation)] = (handler, view, arg) =>
            {
                var request = (NavigationRequest)arg;
                foreach (var page in request.NavigationStack.OfType<Page>())
                    Attach(page, handler.MauiContext);
                ((IStackNavigation)view).NavigationFinished(request.NavigationStack);
            },
        };

        public HeadlessNavigationHandler() : base(Mapper, Commands)
        {
        }

        protected override object CreatePlatformView() => new object();
    }

    /// <summary>The app's services, plus the phone's alert dialog that MAUI asks for by key.</summary>
    sealed class AlertServices : IKeyedServiceProvider
    {
        const string AlertKey = "Microsoft.Maui.Controls.DisplayAlert";
        readonly IServiceProvider services;

        public AlertServices(IServiceProvider services) => this.services = services;

        public object GetService(Type serviceType) => services.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey)
        {
            if (AlertKey.Equals(serviceKey) && serviceType == typeof(Func<Page, AlertArguments, Task<bool>>))
                return (Func<Page, AlertArguments, Task<bool>>)Phone.ShowAlert;
            return (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);
        }

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException("No service " + serviceType + " for " + serviceKey);
    }
}
