// Stands in for DOTween's delegates: the callbacks (DG.Tweening) and the getter/setter pair that a
// tween reads and writes its value through (DG.Tweening.Core).
namespace DG.Tweening
{
    public delegate void TweenCallback();
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
