/*
 * Helpers for clearing and resetting transforms, finding the active toggle and measuring how far a
 * UI Toolkit ScrollView can scroll.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Toggle = UnityEngine.UI.Toggle;

namespace FrameWatch
{
    public static class Extensions
    {
        public static void DestroyChildren(this Transform parent)
        {
            // Walks from the last child to the first so each index stays valid while children are
            // destroyed.
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        public static void Reset(this Transform t)
        {
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }

        public static Toggle GetActive(this ToggleGroup aGroup)
        {
            // Returns null when no toggle in the group is on.
            return aGroup.ActiveToggles().FirstOrDefault();
        }

        public static float GetScrollableHeight(this ScrollView view)
        {
            var count = view.Children().Count();
            if (count == 0)
            {
                return 0;
            }
            var tileHeight = view.Children().First().localBound.height;
            // Treats every child as tall as the first: 10 tiles of 50 in a 300-high viewport give
            // 200, and content shorter than the viewport gives 0.
            return Mathf.Max(0, tileHeight * count - view.contentViewport.layout.height);
        }
    }
}
