// Stand-in for DOTween (DG.Tweening.Core, DG.Tweening.Plugins.Options): imported by src but never called, so one empty type each.
namespace DG.Tweening.Core
{
    public class TweenerCore
    {
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }
}
