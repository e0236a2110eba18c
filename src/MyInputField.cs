/*
 * Replaces InputField's per-frame event handling. While the field is focused, all queued events
 * are drained into a list, and a duplicated run of key events next to a mouse click is collapsed.
 * The remaining events are then fed to the base key handling. LateUpdate cuts the text at its
 * first newline, so the field stays single line.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class MyInputField : InputField
{
    Event e = new Event();
    private List<Event> m_List = new List<Event>();

    public override void OnUpdateSelected(BaseEventData eventData)
    {
        if (!isFocused)
            return;

        Event cEvent = Event.current;
        if (cEvent != null && cEvent.isKey && cEvent.type == EventType.KeyDown)
        {
            Debug.Log("Event.current.character = " + Event.current.character);
        }

        // Copies are stored because e is reused as the buffer that each PopEvent fills.
        m_List.Clear();
        while (Event.PopEvent(e)) m_List.Add(new Event(e));

        int mouseDownIndex = m_List.FindIndex(item => item.type == EventType.MouseDown);

        // With no MouseDown, FindIndex gives -1, and on an empty list that equals Count - 1. But
        // (-1) % 2 is -1 in C#, so the next check still fails.
        if (mouseDownIndex == 0 || mouseDownIndex == m_List.Count - 1)
        {
            if ((m_List.Count - 1) % 2 == 0)
            {
                int length = (m_List.Count - 1) / 2;
                if (length > 0)
                {
                    int firstCharIndex = 0;
                    if (mouseDownIndex == 0)
                    {
                        firstCharIndex = 1;
                    }
                    bool isSame = true;
                    for (int i = 0; i < length; i++)
                    {
                        if (m_List[firstCharIndex + i].character != m_List[firstCharIndex + length + i].character)
                        {
                            isSame = false;
                            break;
                        }
                    }
                    if (isSame)
                    {
                        // Example: [MouseDown, a, b, a, b] gives length 2 and firstCharIndex 1.
                        // Indices 1 and 2 match 3 and 4, so those two are removed, leaving
                        // [MouseDown, a, b].
                        m_List.RemoveRange(firstCharIndex + length, length);
                    }
                }
            }
        }

        bool isEditChanging = false;

        for (int i = 0; i < m_List.Count; i++)
        {
            e = m_List[i];
            if (e.rawType == EventType.KeyDown)
            {
                isEditChanging = true;
                // A Finish result deactivates the field and drops any events still left in the
                // list.
                EditState editState = KeyPressed(e);
                if (editState == EditState.Finish)
                {
                    DeactivateInputField();
                    break;
                }
            }

            switch (e.type)
            {
                case EventType.ExecuteCommand:
                case EventType.ValidateCommand:
                    switch (e.commandName)
                    {
                        case "SelectAll":
                            SelectAll();
                            isEditChanging = true;
                            continue;
                    }
                    break;
            }
        }

        if (isEditChanging)
            UpdateLabel();
        eventData.Use();
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        // Example: "ab\ncd" becomes "ab", with the caret and the selection end both at 2.
        int first = m_Text.IndexOf('\n');
        if (first >= 0)
        {

            string[] texts = m_Text.Split('\n');


            m_Text = texts[0];

            int pos = m_Text.Length;
            caretSelectPositionInternal = pos;
            caretPositionInternal = pos;
            UpdateLabel();
        }
    }

}
