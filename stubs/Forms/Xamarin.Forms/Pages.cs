// Stands in for Xamarin.Forms' Application and pages: lifecycle (SendStart/SendSleep/SendResume), MainPage,
// Page appearing/disappearing/back button, dialogs through the phone (Phone.ShowDialog), ContentPage, MultiPage and
// TabbedPage, NavigationPage's attached flag, INavigation (modal stack on the application, pushes into the Shell),
// and the platform-configuration call the app makes (page.On<iOS>().SetUseSafeArea).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Stubs.Phone;

namespace Xamarin.Forms
{
    /// <summary>
    /// Holds the page lifecycle for the other stubs. Application keeps the main page and a modal
    /// stack, and its static Refresh works out the page on screen: the top modal page, else the
    /// main page, or a Shell's visible page. It then sends Disappearing to the old page and
    /// Appearing to the new one. Nothing is sent until SendStart has run. Pushes go into the
    /// current Shell section and modal pushes onto the application's stack, and both paths end in
    /// Refresh. Page.SendAppearing and SendDisappearing pass on to a MultiPage's current child.
    /// </summary>
    public class Application : Element
    {
        static Application current;
        ResourceDictionary resources;
        Page mainPage;
        internal readonly List<Page> ModalStack = new List<Page>();
        internal bool Started;
        Page shown;

        public Application()
        {
            current = this;
        }

        public static Application Current
        {
            get => current;
            set => current = value;
        }

        public ResourceDictionary Resources
        {
            get => resources ?? (resources = new ResourceDictionary());
            set
            {
                resources = value;
                foreach (var key in value?.Keys.ToList() ?? new List<string>()) DynamicResources.Changed(key);
            }
        }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (mainPage == value) return;
                if (mainPage != null) RemoveLogicalChild(mainPage);
                mainPage = value;
                if (value != null) AddLogicalChild(value);
                // The platform draws the new main page at once: a Shell's current page is made now, before OnStart.
                (value as Shell)?.VisiblePage();
                Refresh();
            }
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        public void SendStart()
        {
            OnStart();
            Started = true;
            Refresh();
        }

        public void SendSleep() => OnSleep();

        public void SendResume() => OnResume();

        /// <summary>Sends Disappearing/Appearing when the page on screen changed (a push, a pop, a tab, a new MainPage).</summary>
        internal static void Refresh()
        {
            var app = current;
            if (app == null || !app.Started) return;
            Page top = app.ModalStack.LastOrDefault() ?? app.mainPage;
            if (top is Shell shell)
            {
                shell.SendAppearing();
                top = shell.VisiblePage();
            }
            if (top == app.shown) return;
            var old = app.shown;
            app.shown = top;
            old?.SendDisappearing();
            top?.SendAppearing();
        }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    /// <summary>Navigation as seen from an element: modal pages go on the application's modal stack, pushed pages on
    /// the current Shell section's stack.</summary>
    internal sealed class NavigationProxy : INavigation
    {
        readonly Element owner;

        public NavigationProxy(Element owner)
        {
            this.owner = owner;
        }

        Shell Shell
        {
            get
            {
                for (var e = owner; e != null; e = e.Parent)
                    if (e is Shell s) return s;
                return Shell.Current;
            }
        }

        public IReadOnlyList<Page> ModalStack => Application.Current?.ModalStack.ToList() ?? new List<Page>();

        public IReadOnlyList<Page> NavigationStack =>
            (IReadOnlyList<Page>)Shell?.CurrentItem?.CurrentItem?.NavigationStack ?? new List<Page>();

        public Task PushAsync(Page page)
        {
            var section = Shell?.CurrentItem?.CurrentItem;
            // With no Shell section the page is pushed modally, whereas a Xamarin.Forms PushAsync
            // from a page outside any navigation container throws InvalidOperationException.
            if (section == null) return PushModalAsync(page);
            section.Push(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => Task.FromResult(Shell?.CurrentItem?.CurrentItem?.Pop());

        public Task PushModalAsync(Page page)
        {
            var app = Application.Current;
            app.ModalStack.Add(page);
            page.Parent = app;
            Application.Refresh();
            // The task is already complete when returned, and no ModalPushing or ModalPushed event
            // is raised on the application, unlike Xamarin.Forms, which finishes the task once the
            // platform has presented the page.
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => Task.FromResult(PopModal());

        internal static Page PopModal()
        {
            var app = Application.Current;
            if (app == null || app.ModalStack.Count == 0) return null;
            var page = app.ModalStack[app.ModalStack.Count - 1];
            app.ModalStack.RemoveAt(app.ModalStack.Count - 1);
            Application.Refresh();
            Internals.Registrar.RaisePageRemoved(page);
            page.Parent = null;
            return page;
        }
    }

    public class Page : VisualElement, IElementConfiguration<Page>
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);

        bool hasAppeared;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        internal bool HasAppeared => hasAppeared;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        protected virtual bool OnBackButtonPressed()
        {
            if (!(Parent is Application app) || this == app.MainPage) return false;
            NavigationProxy.PopModal();
            return true;
        }

        public void SendAppearing()
        {
            if (hasAppeared) return;
            hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            Internals.Registrar.RaisePageShown(this);
            CurrentChild()?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!hasAppeared) return;
            hasAppeared = false;
            CurrentChild()?.SendDisappearing();
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        internal virtual Page CurrentChild() => null;

        public Task DisplayAlert(string title, string message, string cancel)
        {
            var dialog = new Dialog { Title = title, Message = message, Cancel = cancel };
            dialog.Buttons.Add(cancel);
            return Phone.ShowDialog(dialog);
        }

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var dialog = new Dialog { Title = title, Message = message, Accept = accept, Cancel = cancel };
            dialog.Buttons.Add(accept);
            dialog.Buttons.Add(cancel);
            return await Phone.ShowDialog(dialog) == accept;
        }

        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel",
            string placeholder = null)
        {
            var dialog = new Dialog
            {
                Title = title,
                Message = message,
                Accept = accept,
                Cancel = cancel,
                IsPrompt = true,
                Placeholder = placeholder
            };
            dialog.Buttons.Add(accept);
            dialog.Buttons.Add(cancel);
            return Phone.ShowDialog(dialog);
        }

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformConfigurationOf<T, Page>(this);
    }

    /// <summary>A page that XF can put in a ShellContent (ContentPage derives from it).</summary>
    public class TemplatedPage : Page
    {
    }

    [ContentProperty("Content")]
    public class ContentPage : TemplatedPage
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => ((Element)b).SwapChild((Element)o, (Element)n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    [ContentProperty("Children")]
    public abstract class MultiPage<T> : Page where T : Page
    {
        readonly ElementCollection<T> children;
        T currentPage;

        protected MultiPage()
        {
            children = new ElementCollection<T>(this);
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (currentPage == null && child is T page) CurrentPage = page;
        }

        public IList<T> Children => children;

        public T CurrentPage
        {
            get => currentPage;
            set
            {
                if (currentPage == value) return;
                var old = currentPage;
                currentPage = value;
                OnPropertyChanged(nameof(CurrentPage));
                if (HasAppeared)
                {
                    old?.SendDisappearing();
                    value?.SendAppearing();
                }
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler CurrentPageChanged;

        internal override Page CurrentChild() => currentPage;
    }

    public class TabbedPage : MultiPage<Page>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create(nameof(UnselectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }
    }

    /// <summary>
    /// Only the HasNavigationBar attached property is kept: this NavigationPage has no root page,
    /// stack or bar, whereas the Xamarin.Forms one hosts a stack of pages and pushes into it.
    /// </summary>
    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty =
            BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
    }

    public interface IConfigPlatform
    {
    }

    public interface IConfigElement<out T> where T : Element
    {
        T Element { get; }
    }

    public interface IPlatformElementConfiguration<out TConsumer, out TElement> : IConfigElement<TElement>
        where TConsumer : IConfigPlatform where TElement : Element
    {
    }

    public interface IElementConfiguration<out TElement> where TElement : Element
    {
        IPlatformElementConfiguration<T, TElement> On<T>() where T : IConfigPlatform;
    }

    internal sealed class PlatformConfigurationOf<TConsumer, TElement> : IPlatformElementConfiguration<TConsumer, TElement>
        where TConsumer : IConfigPlatform where TElement : Element
    {
        public PlatformConfigurationOf(TElement element)
        {
            Element = element;
        }

        public TElement Element { get; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS : IConfigPlatform
    {
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    using FormsElement = Xamarin.Forms.Page;

    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty =
            BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);

        public static IPlatformElementConfiguration<iOS, FormsElement> SetUseSafeArea(this IPlatformElementConfiguration<iOS, FormsElement> config, bool value)
        {
            config.Element.SetValue(UseSafeAreaProperty, value);
            return config;
        }
    }
}
