// Stands in for DIPS.Xamarin.UI as the app uses it: Library.Initialize(), ModalityLayout (a layout that shows its
// MainContent and, above it, any open sheet of its SheetBehaviors) and SheetBehavior (a bottom sheet whose content is
// made once from SheetContentTemplate, with the factory's result or the layout's BindingContext as its context).
using System;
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

    public class ModalityLayout : ContentView
    {
        public static readonly BindableProperty MainContentProperty = BindableProperty.Create("MainContent", typeof(View), typeof(ModalityLayout), null,
            propertyChanged: (b, o, n) => ((ModalityLayout)b).Content = (View)n);
    }
}

namespace DIPS.Xamarin.UI.Controls.Sheet
{
    using DIPS.Xamarin.UI.Controls.Modality;

    public enum AlignmentOptions
    {
        Bottom
    }

    public class SheetBehavior : Behavior<ModalityLayout>, IDynamicResourceHandler
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SheetBehavior), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SheetBehavior)b).OnIsOpenChanged((bool)n));
        public static readonly BindableProperty BindingContextFactoryProperty = BindableProperty.Create(nameof(BindingContextFactory), typeof(Func<object>), typeof(SheetBehavior), null);
        /// <summary>
        /// This stub only stores the dragging, position, auto-close, colour and alignment
        /// properties. Nothing reads them, while the library uses them to place and move the sheet.
        /// </summary>
        public static readonly BindableProperty IsDraggableProperty = BindableProperty.Create("IsDraggable", typeof(bool), typeof(SheetBehavior), true);
        public static readonly BindableProperty MinPositionProperty = BindableProperty.Create("MinPosition", typeof(double), typeof(SheetBehavior), 0.1);
        public static readonly BindableProperty MaxPositionProperty = BindableProperty.Create("MaxPosition", typeof(double), typeof(SheetBehavior), 1.0);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create("Position", typeof(double), typeof(SheetBehavior), 0.0, BindingMode.TwoWay);
        public static readonly BindableProperty ShouldAutoCloseProperty = BindableProperty.Create("ShouldAutoClose", typeof(bool), typeof(SheetBehavior), true);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(SheetBehavior), Color.White);
        public static readonly BindableProperty AlignmentProperty = BindableProperty.Create("Alignment", typeof(AlignmentOptions), typeof(SheetBehavior), AlignmentOptions.Bottom);
        public static readonly BindableProperty SheetContentTemplateProperty = BindableProperty.Create(nameof(SheetContentTemplate), typeof(DataTemplate), typeof(SheetBehavior), null);

        ModalityLayout layout;
        View sheetContent;

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public Func<object> BindingContextFactory { get => (Func<object>)GetValue(BindingContextFactoryProperty); set => SetValue(BindingContextFactoryProperty, value); }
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
