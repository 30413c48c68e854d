/*
 * Checks UIEventStack's queue: a new event starts at once when none is active, later ones wait in
 * Events, and each resolution starts the next one. ClearStack drops the waiting events, but the
 * active one keeps its place in the chain.
 */
using System;
using System.Collections.Generic;
using Xunit;

// The job: pop-up events (mission results, unlocks, offers) are shown one at a time, in the order they
// were queued; each starts when the previous one is resolved.
public class UIEventStackTests : EngineTest
{
    readonly List<string> log = new List<string>();

    /// <summary>
    /// A UIEvent that logs when it is shown and resolves only when Close is called.
    /// </summary>
    class Popup : UIEvent
    {
        readonly string name;
        readonly List<string> log;

        public Popup(string name, List<string> log) { this.name = name; this.log = log; }

        public override void Activate(Action onResolved)
        {
            base.Activate(onResolved);
            log.Add("show " + name);
        }

        public void Close()
        {
            log.Add("close " + name);
            // Resolving lets the stack start the next queued popup, as the log order shows.
            MarkAsResolved();
        }
    }

    [Fact]
    public void EventsRunOneAtATimeInQueueOrder()
    {
        UIEventStack stack = new UIEventStack();
        Popup a = new Popup("a", log), b = new Popup("b", log), c = new Popup("c", log);

        stack.NewEvent(a);
        stack.NewEvent(b);
        stack.NewEvent(c);
        Assert.Equal(new[] { "show a" }, log);
        // Only b and c wait; the active a is not in Events.
        Assert.Equal(2, stack.Events.Count);

        a.Close();
        b.Close();
        c.Close();
        Assert.Equal(new[] { "show a", "close a", "show b", "close b", "show c", "close c" }, log);
        Assert.Empty(stack.Events);
    }

    [Fact]
    public void ClearStackDropsQueuedEventsButTheActiveOneStillStartsLaterOnes()
    {
        UIEventStack stack = new UIEventStack();
        Popup a = new Popup("a", log), b = new Popup("b", log), d = new Popup("d", log), e = new Popup("e", log);
        stack.NewEvent(a);
        stack.NewEvent(b);

        stack.ClearStack();
        stack.NewEvent(d);
        // After clearing, d shows at once, though a has not closed.
        Assert.Equal(new[] { "show a", "show d" }, log);

        stack.NewEvent(e);
        a.Close();
        // Closing a still starts the next queued event, e.
        Assert.Equal(new[] { "show a", "show d", "close a", "show e" }, log);
    }
}
