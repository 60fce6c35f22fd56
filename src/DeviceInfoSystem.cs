/*
 * Fills a UI text with device facts, one "Name:Value" line each. The text is rebuilt at Initialize
 * and again whenever the quality system's Performance value changes.
 */
using System.Collections.Generic;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using AlphaECS;
using AlphaECS.Unity;

public class DeviceInfoSystem : SystemBehaviour {
    [Inject]
    QualitySettingsSystem QualitySettingsSystem { get; set; }

    public Text messageText;

    /// <summary>
    /// Reused across rebuilds; SetTexts empties it before appending.
    /// </summary>
    StringBuilder info = new StringBuilder();

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);

        SetTexts();
    }

    public override void OnEnable() {
        base.OnEnable();
        
        QualitySettingsSystem.Performance.DistinctUntilChanged().Subscribe(_ => {
            SetTexts();
        }).AddTo(Disposer);
    }

    /// <summary>
    /// Appends only when given exactly two strings, a name and a value; any other argument count
    /// adds nothing.
    /// </summary>
    void GetMessage(params string[] str) {
        if(str.Length == 2) {
            info.AppendLine(str[0] + ":" + str[1]);
        }
    }

    void SetTexts() {
        messageText.text = string.Empty; //得到设备基本信息
        // Emptying the builder first stops old lines from piling up across rebuilds.
        info.Remove(0, info.Length);

        GetMessage("Device Model", SystemInfo.deviceModel);
        GetMessage("System Memory Size", SystemInfo.systemMemorySize.ToString());
        GetMessage("Graphics Device Name", SystemInfo.graphicsDeviceName);
        GetMessage("Graphics Device Type", SystemInfo.graphicsDeviceType.ToString());
        GetMessage("Graphics Device Version", SystemInfo.graphicsDeviceVersion);
        GetMessage("Graphics Memory Size", SystemInfo.graphicsMemorySize.ToString());
        GetMessage("Processor Count", SystemInfo.processorCount.ToString());
        // The current Performance value is shown as the last line.
        GetMessage("Quality Settings", QualitySettingsSystem.Performance.Value.ToString());

        messageText.text = info.ToString();
    }
}
