using Alnofen.Helper;

namespace Alnofen.Views.PageViews
{
    /// <summary>
    /// Values the hand-built HymnView page uses
    /// </summary>
    public static class StaticValues
    {
        /// <summary>
        /// Ad unit of the banner at the bottom of the hymn page
        /// </summary>
        public static string BANNER_AD_ID => Common.SongViewUnitID;
    }
}
