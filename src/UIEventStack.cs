/*
 * Runs UI events one at a time in arrival order, taking each from the front of the list and
 * starting the next when the current one resolves.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEventStack
{
    public List<UIEvent> Events;
    private bool inProgress;

    public UIEventStack()
    {
        Events = new List<UIEvent>();
    }

    public void NewEvent(UIEvent uiEvent)
    {
        Events.Add(uiEvent);

        // Starts at once only if the list was empty and nothing is running; otherwise
        // OnEventResolved picks the event up later.
        if (Events.Count == 1 && !inProgress)
        {
            NextEvent();
        }
    }

    public void NextEvent()
    {
        inProgress = true;

        UIEvent uiEvent = Events[0];
        Events.RemoveAt(0);
        uiEvent.Activate(OnEventResolved);
    }

    private void OnEventResolved()
    {
        inProgress = false;

        if (Events.Count > 0)
        {
            NextEvent();
        }
        else
        {
            OnAllEventsResolved();
        }
    }

    private void OnAllEventsResolved()
    {

    }

    public void ClearStack()
    {
        Events = new List<UIEvent>();
        inProgress = false;
    }
}
