/*
 * Drives an analog clock's hour and minute hands from the system time for each entity that has a
 * clock component. When an entity joins the group, a one-second timer writes the current 12-hour
 * hour and minute into the component's reactive values. A second subscription turns any change in
 * either value into hand rotations. Both subscriptions are tied to the system's and the view's
 * disposers, so disposing either one ends them.
 */
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ClockSystem : SystemBehaviour
{
    private IGroup ClockEntities;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        //Create new group
        ClockEntities = CreateGroup(typeof(ClockComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        ClockEntities
            .OnAdd()
            .Subscribe(entity =>
        {
            ViewComponent view = entity.GetComponent<ViewComponent>();
            ClockComponent clock = entity.GetComponent<ClockComponent>();


            Observable.Interval(System.TimeSpan.FromSeconds(1))
                .Subscribe(_ =>
                {
                    System.DateTime currentTime = System.DateTime.Now;
                    // Maps 0–23 onto 0–11: both 0:00 and 12:00 give 0, and 15 gives 3.
                    clock.Hour.Value = currentTime.Hour < 12 ? currentTime.Hour : currentTime.Hour - 12;
                    clock.Minute.Value = currentTime.Minute;
                }).AddTo(Disposer).AddTo(view.Disposer);

            // A change in either value redraws both hands, because the hour angle also depends on
            // the minute.
            Observable.Merge(clock.Hour.DistinctUntilChanged(), clock.Minute.DistinctUntilChanged())
            .Subscribe(_ =>
            {
                // Clamping keeps values written from elsewhere within one turn of the dial.
                int validatedHour = Mathf.Clamp(clock.Hour.Value, 0, 11);
                int validatedMinute = Mathf.Clamp(clock.Minute.Value, 0, 59);

                // Each hour is 30 degrees plus the fraction of the hour already past, so 3:30
                // gives (3 + 0.5) * 30 = 105 degrees. Each minute is 6 degrees, so 30 minutes
                // gives 180.
                float hourFloat = (validatedHour + (validatedMinute / 60f)) * 30f;
                float minuteFloat = validatedMinute * 6f;

                // The offsets shift each angle in degrees before it is negated below.
                hourFloat -= clock.HourOffset;
                minuteFloat -= clock.MinuteOffset;

                // The hands turn clockwise, and a positive z rotation turns counterclockwise, so
                // the angles are negated.
                clock.HourHand.localEulerAngles = new Vector3(0, 0, -hourFloat);
                clock.MinuteHand.localEulerAngles = new Vector3(0, 0, -minuteFloat);
            }).AddTo(Disposer).AddTo(view.Disposer);



        }).AddTo(Disposer);

    }
}
