/*
 * Writes one of two fixed palettes into the running application's resource dictionary under string
 * keys and stores the chosen theme's name in AppSettings. Initialise restores the stored choice,
 * while MakeDarkMode and MakeLightTheme apply a palette first and save its name after. Both
 * palettes go through ApplyTheme, so the two themes always set the same keys.
 */
using Alnofen.Core.LocalData;
using Xamarin.Forms;

namespace Alnofen.Themes
{
    /// <summary>
    /// Puts the colours and styles of the light or the dark theme into the application's resources,
    /// where the pages read them as dynamic resources, and keeps the user's choice
    /// </summary>
    public static class ThemeManager
    {
        const string DarkTheme = "Dark";
        const string LightTheme = "Light";

        /// <summary>
        /// Applies the saved theme (light if none was chosen)
        /// </summary>
        public static void Initialise()
        {
            if (IsDarkMode())
            {
                ApplyDarkTheme();
            }
            else
            {
                ApplyLightTheme();
            }
        }

        public static bool IsDarkMode()
        {
            // The match is exact and case-sensitive, so an unset value or any other text, such as
            // "dark", gives the light theme.
            return AppSettings.CurrentTheme == DarkTheme;
        }

        public static void MakeDarkMode()
        {
            ApplyDarkTheme();
            // The name is saved even when ApplyDarkTheme did nothing because no Application exists
            // yet, and Initialise applies it later.
            AppSettings.CurrentTheme = DarkTheme;
        }

        public static void MakeLightTheme()
        {
            ApplyLightTheme();
            AppSettings.CurrentTheme = LightTheme;
        }

        private static void ApplyLightTheme()
        {
            ApplyTheme(background: Color.FromHex("#FFFFFF"),
                foreground: Color.FromHex("#212121"),
                selected: Color.FromHex("#1976D2"),
                unselected: Color.FromHex("#D6D6D6"),
                gridBackground: Color.FromHex("#F5F5F5"),
                highlight: "#FFD32F2F");
        }

        private static void ApplyDarkTheme()
        {
            ApplyTheme(background: Color.FromHex("#121212"),
                foreground: Color.FromHex("#EEEEEE"),
                selected: Color.FromHex("#90CAF9"),
                unselected: Color.FromHex("#424242"),
                gridBackground: Color.FromHex("#1E1E1E"),
                highlight: "#FFFF8A80");
        }

        private static void ApplyTheme(Color background, Color foreground, Color selected, Color unselected, Color gridBackground, string highlight)
        {
            // Without a running Application there is no resource dictionary, so the palette is
            // dropped without error.
            if (Application.Current == null)
            {
                return;
            }
            ResourceDictionary resources = Application.Current.Resources;

            resources["MyBackgroundColor"] = background;
            resources["MyForegroundColor"] = foreground;
            // The same colour goes under a second key, so pages that read either key get it.
            resources["MyForegroundColorKey"] = foreground;
            resources["SelectedColorKey"] = selected;
            resources["UnselectedColorKey"] = unselected;
            resources["UnselectedcolorKey"] = unselected;
            resources["GridBackgroundColorKey"] = gridBackground;
            // Unlike the entries above, the highlight is stored as a hex string and not as a
            // Color, so readers of this key receive text.
            resources["HighlightColor"] = highlight;

            resources["GridBackgroundColor"] = MakeStyle(typeof(Grid), VisualElement.BackgroundColorProperty, gridBackground);
            resources["LabelTextColor"] = MakeStyle(typeof(Label), Label.TextColorProperty, foreground);
            resources["ListViewBackgroundColor"] = MakeStyle(typeof(ListView), VisualElement.BackgroundColorProperty, background);
            resources["PageBackgroundColor"] = MakeStyle(typeof(ContentPage), VisualElement.BackgroundColorProperty, background);
        }

        private static Style MakeStyle(System.Type targetType, BindableProperty property, Color value)
        {
            // Stored under an explicit key below, the style applies only where a page names that
            // key, not to every element of the type.
            Style style = new Style(targetType);
            style.Setters.Add(new Setter { Property = property, Value = value });
            return style;
        }
    }
}
