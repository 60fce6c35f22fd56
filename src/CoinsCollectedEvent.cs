/*
 * Carries a coin amount together with a tween duration and a tween interval. The constructor takes
 * all three in that order and stores them in public fields.
 */
using UnityEngine;

public class CoinsCollectedEvent
{
    public int Amount;
    public float TweenDuration;
    public float TweenInterval;

    public CoinsCollectedEvent(int amount,float tweenDuration,float tweenInterval)
    {
        Amount = amount;
        TweenDuration = tweenDuration;
        TweenInterval = tweenInterval;
    }
}
