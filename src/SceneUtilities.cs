/*
 * Yields the scene paths in the source setup that the target setup lacks.
 */
using System.Collections.Generic;
using System.Linq;

public static class SceneUtilities {

    public static IEnumerable<string> GetScenesToUnload(MultiSceneSetup sourceSetup, MultiSceneSetup targetSetup) {
        var targetScenes = targetSetup.Setups.Select(s => s.path);
        // Lazy: the setups are read only when enumerated, and duplicate source paths repeat.
        return sourceSetup.Setups.Select(s => s.path).Where(path => targetScenes.All(x => x != path));
    }
}
