using System;

namespace DRATEREX.Base
{
    public class DPBaseActionCleaner
    {
        public DPBaseActionCleaner()
        {
        }

        /// <summary>
        /// For nonparameter action event, clean null references.
        /// </summary>
        public static void CleanAction(ref Action action)
        {
            if (action != null)
            {
                // Works on a snapshot of the invocation list, so the removals below do not change
                // what is iterated.
                Delegate[] actionsDelegate = action.GetInvocationList();

                // Walks backwards so removals from the live delegate do not shift the entries
                // still to be checked.
                for (int k = actionsDelegate.Length - 1; k >= 0; k--)
                {
                    // Relies on Unity's overloaded equality, where a destroyed object equals null.
                    // A static method has a null Target and is kept.
                    if (actionsDelegate[k].Target != null && actionsDelegate[k].Target.Equals(null))
                    {
                        // Delegate.Remove returns a new delegate, or null when the last one is
                        // removed; ref hands the result back to the caller.
                        action = (Action)Delegate.Remove(action, actionsDelegate[k]);
                    }
                }
            }
        }

        /// <summary>
        /// For single parameter action event, clean null references.
        /// </summary>
        public static void CleanAction<T>(ref Action<T> action)
        {
            if (action != null)
            {
                Delegate[] actionsDelegate = action.GetInvocationList();

                for (int k = actionsDelegate.Length - 1; k >= 0; k--)
                {
                    // Same Target check as the version without parameters; static methods are
                    // kept.
                    if (actionsDelegate[k].Target != null && actionsDelegate[k].Target.Equals(null))
                    {
                        action = (Action<T>)Delegate.Remove(action, actionsDelegate[k]);
                    }
                }
            }
        }

        /// <summary>
        /// For double parameter action event, clean null references.
        /// </summary>
        public static void CleanAction<T1, T2>(ref Action<T1, T2> action)
        {
            if (action != null)
            {
                Delegate[] actionsDelegate = action.GetInvocationList();

                for (int k = actionsDelegate.Length - 1; k >= 0; k--)
                {
                    // Same Target check as the versions above; static methods are kept.
                    if (actionsDelegate[k].Target != null && actionsDelegate[k].Target.Equals(null))
                    {
                        action = (Action<T1, T2>)Delegate.Remove(action, actionsDelegate[k]);
                    }
                }
            }
        }
    }
}
