/*
 * Checks the publisher SDK pieces the game uses. These cover the runtime data read from its
 * resource, event delivery and unsubscription through the aggregator, and handlers that
 * unsubscribe while an event is being published. They also cover the rate-us popup's URL and the
 * cross-promotion helpers for sorting children and detecting a single touch. The event tests use
 * delegates stored in variables so that the exact same delegate can be unsubscribed later.
 */
using System.Collections.Generic;
using System.Linq;
using DRATEREX.Base.Data;
using DRATEREX.Base.EventAggregator;
using DRATEREX.CrossPromotion;
using UnityEngine;
using Xunit;

public class PublisherSdkTests
{
    [Fact]
    public void RuntimeDataIsReadFromItsResourceWithTheDeviceAdvertisingData()
    {
        GameHost.Start();
        // Values come from the runtime data resource; the advertising identifier is empty and
        // disabled in this host.
        var data = new DPBaseData().GetRuntimeCoreData();

        Assert.True(data.crossPromotionInformationData.enabled);
        Assert.Equal("DPCrosspromotion", data.crossPromotionInformationData.ModuleKey);
        Assert.Equal("1.0", data.iapInformationData.version);
        Assert.False(data.baseInformationData.forceTestModeOn);
        Assert.Equal(string.Empty, data.deviceInformationData.advertisingIdentifier);
        Assert.False(data.deviceInformationData.advertisingIdentifierEnabled);
    }

    [Fact]
    public void SdkEventsReachEachSubscriberOnce()
    {
        var calls = new List<string>();
        OnModuleOnScreenEvent.EventAction onScreen = (module, shown) => calls.Add(module + " " + shown);
        OnDataFetchStartedEvent.EventAction fetching = () => calls.Add("fetching");

        DPBaseEventAggregator.GetEvent<OnModuleOnScreenEvent>().Subscribe(onScreen);
        // The same handler is subscribed twice yet is called once, as the single "DPCrosspromotion
        // True" entry in calls shows.
        DPBaseEventAggregator.GetEvent<OnModuleOnScreenEvent>().Subscribe(onScreen);
        DPBaseEventAggregator.GetEvent<OnDataFetchStartedEvent>().Subscribe(fetching);
        DPBaseEventAggregator.GetEvent<OnModuleOnScreenEvent>().Publish("DPCrosspromotion", true);
        DPBaseEventAggregator.GetEvent<OnDataFetchStartedEvent>().Publish();
        DPBaseEventAggregator.GetEvent<OnModuleOnScreenEvent>().Unsubscribe(onScreen);
        DPBaseEventAggregator.GetEvent<OnDataFetchStartedEvent>().Unsubscribe(fetching);
        // After both handlers are removed this publish reaches no one, so no "False" entry
        // appears.
        DPBaseEventAggregator.GetEvent<OnModuleOnScreenEvent>().Publish("DPCrosspromotion", false);

        Assert.Equal(new[] { "DPCrosspromotion True", "fetching" }, calls);
    }

    [Fact]
    public void AnSdkHandlerThatUnsubscribesWhilePublishedSkipsNoOtherSubscriber()
    {
        var calls = new List<string>();
        var initialized = new OnModuleInitializedEvent();
        OnModuleInitializedEvent.EventAction once = null;
        // The handler removes itself while it is being called. The next subscriber must still
        // receive the same publish. The three blocks check this for handler types with one, two
        // and zero arguments.
        once = m => initialized.Unsubscribe(once);
        initialized.Subscribe(once);
        // calls.Add converts directly to the event's one-string delegate type.
        initialized.Subscribe(calls.Add);
        initialized.Publish("initialized");

        var onScreen = new OnModuleOnScreenEvent();
        OnModuleOnScreenEvent.EventAction leave = null;
        leave = (m, shown) => onScreen.Unsubscribe(leave);
        onScreen.Subscribe(leave);
        onScreen.Subscribe((m, shown) => calls.Add(m));
        onScreen.Publish("on screen", true);

        var launched = new OnUtilitiesAndModulesLaunchedEvent();
        OnUtilitiesAndModulesLaunchedEvent.EventAction go = null;
        go = () => launched.Unsubscribe(go);
        launched.Subscribe(go);
        launched.Subscribe(() => calls.Add("launched"));
        launched.Publish();

        Assert.Equal(new[] { "initialized", "on screen", "launched" }, calls);
    }

    [Fact]
    public void RateUsOpensTheStorePage()
    {
        // The URL passed in is opened unchanged; the host records opened URLs so the last one can
        // be read back.
        CPRateUs.ShowRateUsPopup("market://details?id=com.example.game");
        Assert.Equal("market://details?id=com.example.game", Application.OpenedUrls.Last());
    }

    [Fact]
    public void CrossPromotionSortsActiveChildrenFirstAndAcceptsOneTouchAtATime()
    {
        GameHost.Start();
        var panel = new GameObject("Panel");
        // Each tuple gives a child's name, its local z and whether it is active.
        foreach (var (name, z, active) in new[] { ("back", 1f, true), ("hidden", 5f, false), ("front", 3f, true) })
        {
            var child = new GameObject(name);
            child.transform.SetParent(panel.transform);
            child.transform.localPosition = new Vector3(0, 0, z);
            child.SetActive(active);
        }

        // Active children come first, ordered by descending z (front at z 3 before back at z 1),
        // and the inactive child goes last even though its z of 5 is the largest.
        panel.SortChildren();
        Assert.Equal(new[] { "front", "back", "hidden" }, Enumerable.Range(0, 3).Select(i => panel.transform.GetChild(i).name));

        // Two touches fail the single-input check and one touch passes. The touches are cleared at
        // the end so later tests start with none.
        Input.SetTouches(new Touch(), new Touch());
        Assert.False(CPHelper.SingleInputCheck());
        Input.SetTouches(new Touch());
        Assert.True(CPHelper.SingleInputCheck());
        Input.SetTouches();
    }
}
