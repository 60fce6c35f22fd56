using System.Collections.Generic;
using AlphaECS.Unity;

/// <summary>
/// Shown only during the listed steps.
/// </summary>
public class StepActivableComponent : ComponentBehaviour
{
    public List<Step> ActiveSteps = new List<Step>();
}
