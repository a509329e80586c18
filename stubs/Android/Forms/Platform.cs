// Stand-in for Xamarin.Forms.Platform.Android: the activity that hosts a Forms application (its lifecycle drives the
// app's OnStart/OnSleep/OnResume, the back key goes to the page on top), Forms.Init (registers the [Dependency] and
// [ExportRenderer] attributes of the app's assemblies), and view renderers, created once per element when the page
// that holds the element is shown, and disposed when the page is taken off the navigation stack.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();
        static readonly ConditionalWeakTable<Element, object> rendered = new ConditionalWeakTable<Element, object>();
        static bool subscribed;

        public static global::Android.Content.Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>Registers the [assembly: Dependency] and [assembly: ExportRenderer] attributes of the loaded
        /// assemblies and of the app's assemblies they reference, and creates renderers as pages are shown.</summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            var app = activity.GetType().Assembly;
            foreach (var name in app.GetReferencedAssemblies().Where(n => n.Name.StartsWith("Alnofen")))
                Assembly.Load(name);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!scanned.Add(assembly)) continue;
                foreach (var dependency in assembly.GetCustomAttributes<DependencyAttribute>())
                    DependencyService.Register(dependency.Implementor);
                foreach (var export in assembly.GetCustomAttributes<ExportRendererAttribute>())
                    Registrar.RegisterRenderer(export.HandlerType, export.TargetType);
            }
            if (!subscribed)
            {
                Registrar.PageShown += CreateRenderers;
                Registrar.PageRemoved += DisposeRenderers;
                subscribed = true;
            }
            IsInitialized = true;
        }

        static void CreateRenderers(Page page)
        {
            foreach (var element in Descendants(page))
            {
                var rendererType = Registrar.GetRendererType(element.GetType());
                if (rendererType == null || rendered.TryGetValue(element, out _)) continue;
                var renderer = (Platform.Android.IVisualElementRenderer)Activator.CreateInstance(rendererType, Context ?? global::Android.App.Application.Context);
                rendered.Add(element, renderer);
                renderer.SetElement((VisualElement)element);
            }
        }

        static void DisposeRenderers(Page page)
        {
            foreach (var element in Descendants(page))
            {
                if (!rendered.TryGetValue(element, out var renderer)) continue;
                rendered.Remove(element);
                ((IDisposable)renderer).Dispose();
            }
        }

        /// <summary>The page and the elements in its logical tree.</summary>
        static IEnumerable<Element> Descendants(Element root)
        {
            yield return root;
            foreach (var child in root.LogicalChildren.ToList())
            {
                foreach (var element in Descendants(child))
                    yield return element;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        bool started;
        bool asleep;

        /// <summary>
        /// Only stored: nothing in this stub inflates this layout or the toolbar one, unlike
        /// Xamarin.Forms, whose activity uses them for its tab bar and toolbar.
        /// </summary>
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>Hosts the app: it becomes Application.Current and its MainPage is what the activity shows.</summary>
        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
        }

        protected internal override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (application != null && !started)
            {
                started = true;
                application.SendStart();
            }
        }

        protected internal override void OnRestart()
        {
            base.OnRestart();
            Wake();
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            Wake();
        }

        protected internal override void OnPause()
        {
            Sleep();
            base.OnPause();
        }

        protected internal override void OnStop()
        {
            Sleep();
            base.OnStop();
        }

        protected internal override void OnNewIntent(global::Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
        }

        /// <summary>The back key goes to the modal page on top (unhandled, it is closed), else to the main page;
        /// unhandled there, the activity finishes.</summary>
        public override void OnBackPressed()
        {
            var main = application?.MainPage;
            if (main == null)
            {
                base.OnBackPressed();
                return;
            }
            var modals = main.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                    _ = main.Navigation.PopModalAsync();
                return;
            }
            if (!main.SendBackButtonPressed())
                base.OnBackPressed();
        }

        void Sleep()
        {
            if (application != null && started && !asleep)
            {
                asleep = true;
                application.SendSleep();
            }
        }

        void Wake()
        {
            if (application != null && asleep)
            {
                asleep = false;
                application.SendResume();
            }
        }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public static class Platform
    {
        /// <summary>The renderer of an element; setting it raises the element's PropertyChanged("Renderer").</summary>
        public static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => element.SetValue(RendererProperty, renderer);
    }

    public class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= ElementPropertyChanged;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
            if (Element != null)
            {
                Element.PropertyChanged += ElementPropertyChanged;
                Platform.SetRenderer(Element, this);
            }
        }

        /// <summary>
        /// Only remembers the control here, unlike Xamarin.Forms, which also adds the native
        /// control to the renderer as its child view.
        /// </summary>
        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void ElementPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

        /// <summary>
        /// Only the element is let go here: the native control is neither removed nor disposed,
        /// unlike Xamarin.Forms, which by default disposes the control along with the renderer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= ElementPropertyChanged;
                Element = null;
            }
            base.Dispose(disposing);
        }
    }
}
