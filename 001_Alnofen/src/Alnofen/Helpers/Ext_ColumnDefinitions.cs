/*
 * Turns a comma-separated width list into Grid column definitions: an entry that trims to "*"
 * becomes Star and anything else becomes Auto, so "auto, *, 50" gives Auto, Star, Auto.
 */
using Xamarin.Forms;

namespace Alnofen.Helpers
{
    public static class Ext_ColumnDefinitions
    {
        /// <summary>
        /// Column definitions from a list such as "auto,*".
        /// </summary>
        public static ColumnDefinitionCollection SetColumns(this string widths)
        {
            var columns = new ColumnDefinitionCollection();
            foreach (var item in widths.Split(','))
                columns.Add(new ColumnDefinition { Width = item.Trim() == "*" ? GridLength.Star : GridLength.Auto });
            return columns;
        }
    }
}
