/*
 * Sets up the app's shell navigation. Construction registers secondary page routes, and two static
 * helpers push the current route onto a shared list before navigating. The hardware back button is
 * swallowed, and query values get their "?" replaced so the final route has only one query
 * separator.
 */
using Alnofen.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Alnofen.Helper;
using Alnofen.Views;
using Alnofen.Views.PageViews;
using Xamarin.Forms.Xaml;

namespace Alnofen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Alnofen.Controls.MyShell
    {

        public AppShell()
        {
            InitializeComponent();
            // Registering these names lets GoToAsync resolve each route string to its page type.
            RegisterRoutes();

        
        }

        private void RegisterRoutes()
        {
                Routing.RegisterRoute(ShellRoutes.AboutViewlink,typeof(AboutView));
                Routing.RegisterRoute(ShellRoutes.SettingsViewlink,typeof(SettingsView));
                Routing.RegisterRoute(ShellRoutes.FeedbackViewlink,typeof(FeedbackView));
                Routing.RegisterRoute(ShellRoutes.HymnViewlink,typeof(HymnView));
                Routing.RegisterRoute(ShellRoutes.RemoveAdsViewlink,typeof(RemoveAdsView));
                Routing.RegisterRoute(ShellRoutes.HallofThanksViewlink,typeof(HallOfFame));
                Routing.RegisterRoute(ShellRoutes.TipDevelopersViewlink,typeof(TipDevelopers));
                Routing.RegisterRoute(ShellRoutes.ImageViewlink,typeof(ImageEditor));
                Routing.RegisterRoute(ShellRoutes.FavGroupViewlink,typeof(FavouriteGroupView));
        }

        /// <summary>
        /// Shared by both Goto overloads. Nothing in this class removes entries from it.
        /// </summary>
        public static List<string> PastPages = new List<string>();


        public async static Task Goto (string route)
        {


            PastPages.Add(Shell.Current.CurrentItem.Route);
            await Shell.Current.GoToAsync(route);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the shell never performs its
            // default back navigation.
            return true;
        }


        public async static Task Goto(string route, string argumentValue, string argumentName)
        {


            PastPages.Add(Shell.Current.CurrentItem.Route);
            // Example: route "HymnView", name "id", value "5?x" gives
            // "HymnView?id=5myquestionmarkx".
            argumentValue = argumentValue.Replace("?", "myquestionmark");
            await Shell.Current.GoToAsync(route + "?" + argumentName + "=" + argumentValue);
        }
    }
}
