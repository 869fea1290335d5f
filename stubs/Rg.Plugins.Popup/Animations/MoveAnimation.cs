// Stand-in for Rg.Plugins.Popup (Rg.Plugins.Popup.Animations): the move animation the app's
// popups declare, and the animation interface. Nothing is drawn here, so the animation only holds
// its settings.
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Enums;

namespace Rg.Plugins.Popup.Animations.Base
{
    /// <summary>An animation for a popup's appearing and disappearing.</summary>
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>Side a popup moves from or to.</summary>
    public enum MoveAnimationOptions
    {
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>Slides the popup in from and out to a side.</summary>
    public class MoveAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 300;

        public uint DurationOut { get; set; } = 300;

        public bool HasBackgroundAnimation { get; set; } = true;

        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Bottom;

        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Bottom;
    }
}
