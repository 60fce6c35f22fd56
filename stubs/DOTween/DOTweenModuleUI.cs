// Replacement for DOTween's UI module (DOTween, DOTweenModuleUI): the UI Image tweens the game calls.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Tweens of UI graphics; each has the graphic as its target.</summary>
    public static class DOTweenModuleUI
    {
        /// <summary>Fades the image's color alpha to endValue (red, green and blue stay as they are).</summary>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            var t = TweenPlugins.Color(() => target.color, x => target.color = x, new Color(0f, 0f, 0f, endValue), duration, true);
            t.target = target;
            return DOTween.Register(t);
        }
    }
}
