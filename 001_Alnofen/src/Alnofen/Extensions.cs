/*
 * Enables iOS safe-area layout on a page unless the device model parses as an iPhone number of 10
 * or lower.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Alnofen
{
    public static class Extensions
    {
        public static void SetIPhoneSafeArea(this ContentPage page)
        {
            string model = Xamarin.Essentials.DeviceInfo.Model;
            try
            {
                model = model.ToLower();
                // For example, "iPhone11,2" becomes "11.2", which parses as 11.2 and exceeds 10.
                if (Convert.ToDouble(model.Replace("iphone", "").Replace(',', '.'), CultureInfo.InvariantCulture) > 10)
                {
                    page.On<Xamarin.Forms.PlatformConfiguration.iOS>()
                    .SetUseSafeArea(true);
                }
            }
            catch
            {
                // A model string that fails to parse, such as a non-iPhone model, still gets the
                // safe area.
                page.On<Xamarin.Forms.PlatformConfiguration.iOS>()
                .SetUseSafeArea(true);
            }
        }
    }
}
