using System;
using System.Globalization;
using Xamarin.Forms;

namespace Alnofen.Helpers
{
    public static class Ext_ColumnDefinitions
    {
        /// <summary>
        /// Column definitions from a list such as "auto,*,2*,40".
        /// </summary>
        public static ColumnDefinitionCollection SetColumns(this string widths)
        {
            var columns = new ColumnDefinitionCollection();
            foreach (var item in widths.Split(','))
            {
                var width = item.Trim();
                if (width.Equals("auto", StringComparison.OrdinalIgnoreCase))
                    columns.Add(new ColumnDefinition { Width = GridLength.Auto });
                else if (width.EndsWith("*"))
                    columns.Add(new ColumnDefinition { Width = new GridLength(width == "*" ? 1 : double.Parse(width.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star) });
                else
                    columns.Add(new ColumnDefinition { Width = new GridLength(double.Parse(width, CultureInfo.InvariantCulture)) });
            }
            return columns;
        }
    }
}
