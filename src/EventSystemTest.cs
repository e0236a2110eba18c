/*
 * Logs to the Unity console each selection-update event that its selected UI object receives.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemTest : MonoBehaviour, IUpdateSelectedHandler {
    public void OnUpdateSelected(BaseEventData eventData) {
        Debug.Log("OnUpdateSelected : " + eventData);
    }
}
