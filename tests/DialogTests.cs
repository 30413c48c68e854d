using StandIn;
using UnityEngine;
using Xunit;

// The job: a confirmation dialog shown, answered with its buttons or Escape, and hidden after its fade.
public class DialogTests : EngineTest
{
    readonly ConfirmationWindow window;
    int ok, cancel;

    public DialogTests()
    {
        // The few scene objects the window reads: the tutorial system and the audio manager (disabled:
        // it wakes, but starts no music).
        GameObject canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        canvas.AddComponent<TutorialSystem>();
        canvas.AddComponent<AudioManager>().enabled = false;
        GameObject go = new GameObject("ConfirmationWindow");
        go.transform.SetParent(canvas.transform);
        go.AddComponent<CanvasGroup>();
        window = go.AddComponent<ConfirmationWindow>();
        Scenes.Wire();
        canvas.SetActive(true);
    }

    [Fact]
    public void OkRunsItsCallbackOnceAndTheWindowHidesAfterItsFade()
    {
        window.Init("Quit?", "Progress is saved.", "Yes", "No", () => ok++, () => cancel++);
        Engine.Run(0.3f);
        Assert.Equal(1f, window.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("Quit?", window.Title.text);

        window.OnOkBtn();
        Assert.Equal(1, ok);
        Assert.True(window.gameObject.activeSelf);
        Engine.Run(0.3f);
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal((1, 0), (ok, cancel));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EscapeCancelsTwoButtonsAndContinuesOne()
    {
        window.Init("Quit?", "", "Yes", "No", () => ok++, () => cancel++);
        Engine.PressKey(KeyCode.Escape);
        Engine.Run(0.3f);
        Assert.Equal((0, 1), (ok, cancel));
        Assert.False(window.gameObject.activeSelf);

        window.Init("Done", "", "Continue", () => ok++);
        Engine.PressKey(KeyCode.Escape);
        Engine.Run(0.3f);
        Assert.Equal((1, 1), (ok, cancel));
        Assert.False(window.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }
}
