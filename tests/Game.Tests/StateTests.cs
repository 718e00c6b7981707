/*
 * Exercises the state manager with Probe states that log every lifecycle call into one shared
 * list, so each test can assert the exact order of enter, pause, continue and leave. A second test
 * emits a net event and checks which states were offered it. A third steps coroutines frame by
 * frame with fixed time steps. Each test starts a fresh facade and resets the engine afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using FC;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The state machine, net events offered to the states, and coroutines on the engine's frames.
/// </summary>
[Collection("Engine")]
public class StateTests : System.IDisposable
{
    private readonly List<string> log = new List<string>();

    /// <summary>
    /// A state the test configures: its id, whether it hides the state below, whether it is static,
    /// and the one net event id it claims.
    /// </summary>
    private class Probe : GameState
    {
        public string name;
        public bool hidePrevious = true;
        public bool isStatic;
        public string takes;
        public List<string> log;
        public UIScreen screen;

        public override string id { get { return name; } }
        public override bool HidePrevious { get { return hidePrevious; } }
        public override bool IsStatic { get { return isStatic; } }

        protected override void OnEnter(object data)
        {
            log.Add(name + " enter " + data);
            // Each entered state pushes its own screen at layer 10, so the visibility of the state
            // below can be checked through screen.gameObject.
            screen = CreateScreen("ScreenMask");
            PushScreen(screen, 10);
        }

        protected override void OnPaused() { log.Add(name + " paused"); }
        protected override void OnContinued(string prevID) { log.Add(name + " continued " + prevID); }
        protected override void OnLeave() { log.Add(name + " leave"); }

        public override bool OnNetEvent(string id, JToken data)
        {
            log.Add(name + " saw " + id);
            // Returning true claims the event; for any other id it passes on to the next state.
            return id == takes;
        }
    }

    public StateTests()
    {
        TestGame.StartFacade();
    }

    public void Dispose()
    {
        Engine.Reset();
    }

    private Probe Register(string name)
    {
        Probe state = new Probe { name = name, log = log };
        Facade.Instance.stateManager.Register(state);
        return state;
    }

    [Fact]
    public void PushPausesAndHidesTheTopStatePopContinuesItGotoReplacesItAndOverlaysStay()
    {
        StateManager states = Facade.Instance.stateManager;
        Probe home = Register("home");
        Probe dialog = Register("dialog");
        dialog.hidePrevious = false;
        Probe shop = Register("shop");
        Probe overlay = Register("overlay");
        overlay.isStatic = true;

        states.GotoState("home");
        GameState.ActiveState("overlay", "bar");
        states.PushState("shop", 7);
        Assert.False(home.screen.gameObject.activeSelf);
        Assert.False(home.isShow);
        states.PushState("dialog");
        Assert.True(shop.screen.gameObject.activeSelf);
        // PopState removes the top state, whichever state it is called on: these two calls pop
        // dialog, then shop, as the log shows.
        home.PopState();
        home.PopState();
        Engine.Frame(0.1f);
        Assert.True(home.screen.gameObject.activeSelf);
        // Probe never clears its screen field, so this uses == rather than Assert.Null and relies
        // on the object's own equality reporting the screen gone.
        Assert.True(shop.screen == null);
        states.GotoState("shop", 8);

        // home and dialog were entered with null data, which concatenates as empty and leaves the
        // trailing space; the static overlay is never paused or left.
        Assert.Equal(new[] {
            "home enter ", "overlay enter bar", "home paused", "shop enter 7", "shop paused", "dialog enter ",
            "dialog leave", "shop continued dialog", "shop leave", "home continued shop",
            "home leave", "shop enter 8" }, log);
        Assert.Equal("shop", states.GetTopStateName());
        Assert.False(states.IsStateInStack("home"));
        Assert.True(overlay.isShow);
    }

    [Fact]
    public void NetEventsAreOfferedToEveryStateUntilOneTakesThem()
    {
        Register("first");
        Register("second").takes = "getGuild";
        Register("third");

        Facade.Instance.emitter.Emit<ResponseHead, JToken>("OnNetEvent", new ResponseHead(JToken.Parse("{\"id\": \"getGuild\"}")), new JObject());

        // first saw and declined the event, second took it, so third is never offered it.
        Assert.Equal(new[] { "first saw getGuild", "second saw getGuild" }, log);
    }

    private IEnumerator Steps(List<string> steps)
    {
        steps.Add("started");
        yield return null;
        steps.Add("next frame");
        yield return new WaitForSeconds(1f);
        steps.Add("a second later");
        yield return Coroutines.Run(Inner(steps));
        steps.Add("after inner");
    }

    private IEnumerator Inner(List<string> steps)
    {
        yield return 1;
        steps.Add("inner");
    }

    [Fact]
    public void CoroutinesWaitFramesSecondsAndTheCoroutinesTheyYield()
    {
        List<string> steps = new List<string>();
        // Run executes up to the first yield at once, so started is logged before any frame.
        Coroutines.Run(Steps(steps));
        Assert.Equal(new[] { "started" }, steps);
        Engine.Frame(0.25f);
        Assert.Equal(new[] { "started", "next frame" }, steps);
        // The one-second wait began on the previous frame; three more frames of 0.25 add up to
        // 0.75, short of it.
        Engine.RunFrames(3, 0.25f);
        Assert.Equal(2, steps.Count);
        // This frame completes the second; the inner coroutine then starts and yields 1, which
        // waits one frame, and the outer resumes a frame after the inner ends.
        Engine.Frame(0.25f);
        Assert.Equal(new[] { "started", "next frame", "a second later" }, steps);
        Engine.Frame(0.25f);
        Assert.Equal("inner", steps[3]);
        Engine.Frame(0.25f);
        Assert.Equal(new[] { "started", "next frame", "a second later", "inner", "after inner" }, steps);
    }
}
