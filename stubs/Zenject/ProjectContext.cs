// Replacement for Zenject's ProjectContext (Zenject): one lazily made context holding the project-wide container.
using UnityEngine;

namespace Zenject
{
    /// <summary>The project-wide context: `ProjectContext.Instance.Container`. Dropped on Host.Reset.</summary>
    public class ProjectContext
    {
        static ProjectContext instance;
        static bool hooked;

        readonly DiContainer container = new DiContainer();

        public DiContainer Container { get { return container; } }

        public static ProjectContext Instance
        {
            get
            {
                if (!hooked)
                {
                    hooked = true;
                    Host.Resetting += () => instance = null;
                }
                if (instance == null) instance = new ProjectContext();
                return instance;
            }
        }
    }
}
