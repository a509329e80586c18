/*
 * Supplies the route strings used for Xamarin.Forms Shell navigation. Values starting with "///"
 * are absolute routes to root pages such as tabs; the rest are relative routes pushed onto the
 * current navigation stack.
 */
using Xamarin.Forms;

namespace Alnofen.Helper
{
    public static class ShellRoutes
    {
        /// <summary>
        /// Each property returns a fixed literal, so these names must match the routes registered
        /// with Shell.
        /// </summary>
        public static string Favouriteslink => "///Favourites";
        public static string SearchViewlink => "///Search";
        public static string SettingsViewlink => "Settings";
        public static string FeedbackViewlink => "Feedback";
        public static string RemoveAdsViewlink => "RemoveAds";
        public static string HallofThanksViewlink => "Hallofthanks";
        public static string FavGroupViewlink => "FavGroupView";
        public static string ImageViewlink => "ImageView";
        public static string Quiz => "Quiz";
        public static string QuizGuess => "Guess";
        public static string QuizMatch => "Match";
        public static string QuizExitScreenlink => "ExitScreen";
        public static string AboutViewlink => "About";
        public static string TipDevelopersViewlink => "TipDevs";
        public static string Inspirationlink => "///Dailyhymn";
        public static string HymnViewlink => "TheHymnview";
        public static string Scoreboardlink => "Scoreboard";
    }
}
