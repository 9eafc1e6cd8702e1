// Stand-in for the Rg.Plugins.Popup package's animations: the settings a popup's XAML gives its open/close animation.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations.Base
{
    public abstract class BaseAnimation : Interfaces.Animations.IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;

        public uint DurationOut { get; set; } = 200;

        public Easing EasingIn { get; set; } = Easing.Linear;

        public Easing EasingOut { get; set; } = Easing.Linear;
    }

    public abstract class FadeBackgroundAnimation : BaseAnimation
    {
        public bool HasBackgroundAnimation { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class MoveAnimation : Base.FadeBackgroundAnimation
    {
        public Enums.MoveAnimationOptions PositionIn { get; set; } = Enums.MoveAnimationOptions.Bottom;

        public Enums.MoveAnimationOptions PositionOut { get; set; } = Enums.MoveAnimationOptions.Bottom;
    }
}
