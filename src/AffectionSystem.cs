/*
 * Keeps the score text and affection slider in step with the game data. Each score change starts a
 * linear tween that moves a float display value toward the new score. Each tween step writes the
 * truncated value to the text and slider, and completion writes the exact score. The slider's
 * maximum and the bar's width come from the player level, set on enable and again when a star
 * award reaches its UI explosion stage.
 */
using System;
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using Zenject;
using DG.Tweening;
using UnityEngine.UI;


public class AffectionSystem : SystemBehaviour
{
    [Inject]
    StreamSystem StreamSystem { get; set; }
    [Inject]
    ScoringSystem ScoringSystem { get; set; }

    public Slider AffectionSlider;

    public RectTransform AffectionBarTransform;

    public float AffectionBarSizeChangeFactor = 60f;

    public float TextUpdateSpeed = 0.05f;

    public Text ScoreText;

    [Inject]
    GameDataSystem GameData { get; set; }

    private float DisplayScore;
    
    Tween TextTween;

	public override void OnEnable()
	{
        base.OnEnable();

        UpdateBar(GameData.PlayerLevel.Value);

        StreamSystem.MichelinStarAwardStream.Where(evt => evt.Progress == AwardProgress.UIExplosion).Subscribe(_ =>
        {
            UpdateBar(GameData.PlayerLevel.Value);
        }).AddTo(Disposer);

        GameData.Score
        .DistinctUntilChanged()
        .StartWith(GameData.Score.Value)
        .Subscribe(value =>
        {
            if (TextTween != null)
            {
                // Killing the running tween lets the new one start from wherever DisplayScore has
                // reached, so only one tween writes it at a time.
                TextTween.Kill();
            }

            var distance = Mathf.Abs(DisplayScore - value);

            // Duration grows with the gap: going from 40 to 51 at 0.05 per point takes 0.55
            // seconds.
            TextTween = DOTween.To(() => DisplayScore, x => DisplayScore = x, value, TextUpdateSpeed * distance).SetEase(Ease.Linear);

            TextTween.OnUpdate(() =>
            {
                if (ScoreText != null && ScoreText.text != null)
                {
                    ScoreText.text = ((int)DisplayScore).AsString();
                }
                
                if(AffectionSlider != null)
                {
                    AffectionSlider.value = (int)DisplayScore;
                }
            });

            TextTween.OnComplete(() =>
            {
                if (ScoreText != null && ScoreText.text != null)
                {
                    ScoreText.text = value.AsString();
                }
                
                if (AffectionSlider != null)
                {
                    AffectionSlider.value = value;
                }
            });
            
        }).AddTo(Disposer);
	}

    private void UpdateBar(int level)
    {
        // The maximum is the next level's threshold, or the last one at the top: with MaxScores
        // {0,1,51,151}, level 1 gives 51 and level 3 gives 151.
        if(level + 1 > ScoringSystem.MaxScores.Length - 1)
        {
            AffectionSlider.maxValue = ScoringSystem.MaxScores[ScoringSystem.MaxScores.Length - 1];
        }
        else
        {
            AffectionSlider.maxValue = ScoringSystem.MaxScores[level + 1];
        }

        var leftBottom = AffectionBarTransform.LeftBottom();
        var rightTop = AffectionBarTransform.RightTop();

        // The fraction works out to (2 - level) / 3 clamped to 0..1, so the default factor of 60
        // gives 40 at level 0, 20 at level 1 and 0 from level 2 up.
        var widthFraction = Mathf.InverseLerp(ScoringSystem.MaxScores.Length - 1, 0, level + 1);

        AffectionBarTransform.SetRect(leftBottom.x, leftBottom.y, AffectionBarSizeChangeFactor * widthFraction, rightTop.y);
    }
}
