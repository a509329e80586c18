/*
 * A Xamarin.Forms view that holds an ad unit id as a bindable property and starts with
 * HeightRequest 0. Its Pause and Resume methods raise static events with null arguments, so every
 * subscriber hears calls from every banner.
 */
using System;
using Xamarin.Forms;

namespace Alnofen.Controls
{
    public class AdBanner:View
    {
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(
        propertyName: "AdUnitId", 
        returnType: typeof(string), 
        declaringType: typeof(AdBanner), 
        defaultValue: string.Empty);

        public static event EventHandler OnPause;
        public static event EventHandler OnResume;

        public AdBanner()
        {
            HeightRequest = 0;
        }

        public void Resume()
        {
            OnResume?.Invoke(this, null);
        }

        public void Pause()
        {
            OnPause?.Invoke(this, null);
        }

        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }
    }
}
