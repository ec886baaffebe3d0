/*
 * Static utilities: a per-axis vector tolerance test, zero-padding of a rounded-up number, a wait
 * in unscaled real time, and a recursive layer switch for a hierarchy.
 */
using UnityEngine;
using System.Collections;

public static class Helpers {
    public static bool AlmostEqual (Vector3 v1, Vector3 v2, float precision) {
        bool result = true;
        if (Mathf.Abs(v1.x - v2.x) > precision) { result = false; }
        if (Mathf.Abs(v1.y - v2.y) > precision) { result = false; }
        if (Mathf.Abs(v1.z - v2.z) > precision) { result = false; }
        return result;
    }

    /// <summary>
    /// Rounds v up and then left-pads it with zeros to length l, so (3, 4.2) gives "005". Longer
    /// strings are returned unchanged.
    /// </summary>
    public static string AddZeroToStr (int l, float v) {
        string s = Mathf.Ceil(v).ToString();
        while (s.Length < l) { s = "0" + s; }
        return s;
    }
	
    public static IEnumerator WaitForRealSeconds (float time) {
        float start = Time.realtimeSinceStartup;
        // Counts realtimeSinceStartup, so the wait still runs when Time.timeScale is 0.
        while (Time.realtimeSinceStartup < start + time) {
            yield return null;
        }
    }

    public static void ChangeObjectVisibility (Transform t, bool visible) {
        // Objects on layer 15 keep their layer, but their children are still processed.
        if (t.gameObject.layer != 15) {
            if (t.gameObject.layer == 30 || t.gameObject.layer == 10) {
                t.gameObject.layer = visible ? 10 : 30;
            } else if (t.gameObject.layer == 29 || t.gameObject.layer == 11) {
                t.gameObject.layer = visible ? 11 : 29;
            } else {
                t.gameObject.layer = visible ? 2 : 31;
            }
        }
        foreach (Transform child in t) {
            ChangeObjectVisibility(child, visible);
        }
    }
}
