// Stands in for DIPS.Xamarin.UI as the app uses it: Library.Initialize(), ModalityLayout (a layout that shows its
// MainContent and, above it, any open sheet of its SheetBehaviors) and SheetBehavior (a bottom sheet whose content is
// made once from SheetContentTemplate, with the factory's result or the layout's BindingContext as its context).
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DIPS.Xamarin.UI
{
    public static class Library
    {
        public static void Initialize()
        {
        }
    }
}

namespace DIPS.Xamarin.UI.Controls.Modality
{
    using DIPS.Xamarin.UI.Controls.Sheet;

    [ContentProperty("MainContent")]
    public class ModalityLayout : ContentView
    {
        public static readonly BindableProperty MainContentProperty = BindableProperty.Create(nameof(MainContent), typeof(View), typeof(ModalityLayout), null,
            propertyChanged: (b, o, n) => ((ModalityLayout)b).Content = (View)n);

        public View MainContent
        {
            get => (View)GetValue(MainContentProperty);
            set => SetValue(MainContentProperty, value);
        }

        /// <summary>The content of the sheet that is open, or null.</summary>
        public View OpenSheet => Behaviors.OfType<SheetBehavior>().FirstOrDefault(s => s.IsOpen)?.SheetContent;
    }
}

namespace DIPS.Xamarin.UI.Controls.Sheet
{
    using DIPS.Xamarin.UI.Controls.Modality;

    public enum AlignmentOptions
    {
        Bottom,
        Top
    }

    public class SheetBehavior : Behavior<ModalityLayout>, IDynamicResourceHandler
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SheetBehavior), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SheetBehavior)b).OnIsOpenChanged((bool)n));
        public static readonly BindableProperty BindingContextFactoryProperty = BindableProperty.Create(nameof(BindingContextFactory), typeof(Func<object>), typeof(SheetBehavior), null);
        public static readonly BindableProperty IsDraggableProperty = BindableProperty.Create(nameof(IsDraggable), typeof(bool), typeof(SheetBehavior), true);
        public static readonly BindableProperty MinPositionProperty = BindableProperty.Create(nameof(MinPosition), typeof(double), typeof(SheetBehavior), 0.1);
        public static readonly BindableProperty MaxPositionProperty = BindableProperty.Create(nameof(MaxPosition), typeof(double), typeof(SheetBehavior), 1.0);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(double), typeof(SheetBehavior), 0.0, BindingMode.TwoWay);
        public static readonly BindableProperty ShouldAutoCloseProperty = BindableProperty.Create(nameof(ShouldAutoClose), typeof(bool), typeof(SheetBehavior), true);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(SheetBehavior), Color.White);
        public static readonly BindableProperty AlignmentProperty = BindableProperty.Create(nameof(Alignment), typeof(AlignmentOptions), typeof(SheetBehavior), AlignmentOptions.Bottom);
        public static readonly BindableProperty SheetContentTemplateProperty = BindableProperty.Create(nameof(SheetContentTemplate), typeof(DataTemplate), typeof(SheetBehavior), null);

        ModalityLayout layout;
        View sheetContent;

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public Func<object> BindingContextFactory { get => (Func<object>)GetValue(BindingContextFactoryProperty); set => SetValue(BindingContextFactoryProperty, value); }
        public bool IsDraggable { get => (bool)GetValue(IsDraggableProperty); set => SetValue(IsDraggableProperty, value); }
        public double MinPosition { get => (double)GetValue(MinPositionProperty); set => SetValue(MinPositionProperty, value); }
        public double MaxPosition { get => (double)GetValue(MaxPositionProperty); set => SetValue(MaxPositionProperty, value); }
        public double Position { get => (double)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public bool ShouldAutoClose { get => (bool)GetValue(ShouldAutoCloseProperty); set => SetValue(ShouldAutoCloseProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public AlignmentOptions Alignment { get => (AlignmentOptions)GetValue(AlignmentProperty); set => SetValue(AlignmentProperty, value); }
        public DataTemplate SheetContentTemplate { get => (DataTemplate)GetValue(SheetContentTemplateProperty); set => SetValue(SheetContentTemplateProperty, value); }

        /// <summary>The sheet's content (made the first time the sheet opens); on screen while IsOpen.</summary>
        public View SheetContent => sheetContent;

        void IDynamicResourceHandler.SetDynamicResource(BindableProperty property, string key)
        {
            // A behavior is not an Element: it follows the application's resources.
            SetLayerDynamicResource(property, Layer.Local, key);
        }

        protected override void OnAttachedTo(ModalityLayout bindable)
        {
            base.OnAttachedTo(bindable);
            layout = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnLayoutBindingContextChanged;
            if (IsOpen) OnIsOpenChanged(true);
        }

        protected override void OnDetachingFrom(ModalityLayout bindable)
        {
            bindable.BindingContextChanged -= OnLayoutBindingContextChanged;
            layout = null;
            base.OnDetachingFrom(bindable);
        }

        void OnLayoutBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = layout?.BindingContext;
            if (sheetContent != null && BindingContextFactory == null) sheetContent.BindingContext = BindingContext;
        }

        void OnIsOpenChanged(bool open)
        {
            if (open)
            {
                if (sheetContent == null && SheetContentTemplate != null && layout != null)
                {
                    sheetContent = SheetContentTemplate.CreateContent() as View;
                    if (sheetContent != null)
                    {
                        sheetContent.Parent = layout;
                        sheetContent.BindingContext = BindingContextFactory?.Invoke() ?? layout.BindingContext;
                    }
                }
            }
        }
    }
}
