/*
 * Searches or toggles GameObjects by name below a given object, recursing depth first through each
 * Transform's direct children.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class FindAllChildren {

    /// <summary>
    /// Returns the first match in pre-order: a child's name is checked before its subtree is
    /// searched, and the subtrees of inactive objects are skipped.
    /// </summary>
    public static GameObject Find(GameObject obj, string name) {
        if (!obj.activeSelf) {
            return null;
        }
        Transform childs = obj.GetComponentInChildren<Transform>();
        if (childs.childCount == 0) {
            return null;
        }
        foreach (Transform child in childs) {
            if (child.gameObject.name == name) {
                return child.gameObject;
            }
            GameObject temp = Find(child.gameObject, name);
            if (temp != null) {
                return temp;
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike Find, this ignores active state and keeps recursing after a match, so every
    /// same-named descendant is set.
    /// </summary>
    public static void SetActive(GameObject obj, string name, bool flag) {
        Transform childs = obj.GetComponentInChildren<Transform>();
        if (childs.childCount == 0) {
            return;
        }
        foreach (Transform child in childs) {
            if (child.gameObject.name == name) {
                child.gameObject.SetActive(flag);
            }
            SetActive(child.gameObject, name, flag);
        }
    }
}
