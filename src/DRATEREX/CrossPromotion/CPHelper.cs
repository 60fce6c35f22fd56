/*
 * Static helpers for input and hierarchy order: one reports whether at most one touch is down, the
 * other reorders a GameObject's descendants by sibling index, active ones first, then by
 * descending local z.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DRATEREX.CrossPromotion {
    public static class CPHelper {

        private static Touch lastTouch;

        public static bool SingleInputCheck() {
            if (Input.touchCount > 1) { return false; }
            return true;
        }

        public static void SortChildren(this GameObject gameObject) {
            Transform[] children = gameObject.GetComponentsInChildren<Transform>(true);
            // The list holds inactive objects, deeper descendants and the root itself, so the root
            // is filtered out here.
            IEnumerable<Transform> sortedChildren = from child in children orderby child.gameObject.activeInHierarchy descending, child.localPosition.z descending where child != gameObject.transform select child;
            int i = 0;
            while (i < sortedChildren.Count()) {
                sortedChildren.ElementAt(i).SetSiblingIndex(i++);
            }
        }

    }
}
