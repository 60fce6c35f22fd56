/*
 * Component holding two lists of material path strings, high and low, reorderable in the
 * inspector.
 */
using System.Collections.Generic;
using AlphaECS.Unity;
using SubjectNerd.Utilities;

public class GlassesComponent : ComponentBehaviour
{
    [Reorderable] public List<string> HighMaterialPaths;
    [Reorderable] public List<string> LowMaterialPaths;
}
