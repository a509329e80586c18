/*
 * Declares an attached TintColor bindable property, typed Color and defaulting to Color.Default,
 * that any bindable object can carry.
 */
using Xamarin.Forms;

namespace Alnofen.Controls
{
    public static class ImageButtonTintEffectExtensions
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.CreateAttached(
        propertyName: "TintColor",
        returnType: typeof(Color),
        declaringType: typeof(ImageButtonTintEffectExtensions),
        defaultValue: Color.Default);
    }
}
