// Stand-in for Xamarin.CommunityToolkit (Xamarin.CommunityToolkit.Effects.RemoveBorderEffect):
// removes the native Entry border. There is no native control here, so nothing resolves it.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>Routing effect with no platform part: a no-op off the phone.</summary>
    public class RemoveBorderEffect : RoutingEffect
    {
        public RemoveBorderEffect()
            : base("Xamarin.CommunityToolkit.Effects.RemoveBorderEffect")
        {
        }
    }
}
