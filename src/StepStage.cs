/*
 * Serializable value type pairing a Step with a Stage.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public struct StepStage
{
    /// <summary>
    /// Values saved under the lowercase names still load into these fields.
    /// </summary>
    [FormerlySerializedAs("step")]
    public Step Step;
    [FormerlySerializedAs("stage")]
    public Stage Stage;

    /// <summary>
    /// Sets both fields; a default StepStage holds each enum's zero value.
    /// </summary>
    public StepStage(Step step, Stage stage)
    {
        Step = step;
        Stage = stage;
    }
}
