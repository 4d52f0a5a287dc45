// Stand-in for DOTween: the one tween that the scripts use, always with duration 0, so it is set at once.
namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static void DOFade(this UnityEngine.UI.Image target, float endValue, float duration)
        {
            var c = target.color;
            c.a = endValue;
            target.color = c;
        }
    }
}
