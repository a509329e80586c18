/*
 * A routing effect that resolves to the platform effect registered under the name
 * "Alnofen.TintImagebuttonEffect".
 */
using Xamarin.Forms;

namespace Alnofen.Controls
{
    public class TintImagebuttonEffect : RoutingEffect
    {
        public TintImagebuttonEffect() : base("Alnofen.TintImagebuttonEffect")
        {
        }
    }
}
