using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial as GameStateFTE builds it in Initialize: its stages in order.
/// </summary>
public class FTEConfig
{
    public List<FTEStage> stages = new List<FTEStage>();
}

/// <summary>
/// One tutorial stage: an id the server knows it by (fteId) and its steps, which run in list
/// order. done is set when the server reports the whole stage finished (fteStepData).
/// </summary>
public class FTEStage
{
    public int id;
    public bool done;
    public List<FTEStep> steps = new List<FTEStep>();
}

/// <summary>
/// One tutorial step. It is entered when the state triggerState becomes active or the FTE event
/// triggerEvent is sent, and finished by a click on the guide or the highlight, by the FTE event
/// finishEvent, by autoFinish, or by the server's "fteStepFinish". Left unset, a field asks for
/// nothing (no mask, no guide text, no highlight, no server), except arrowPos and isDragList,
/// which start at the highlight frame's own defaults (UINodeLockTarget) that they overwrite.
/// </summary>
public class FTEStep
{
    /// <summary>The step's progress number, reported to the server as fteStep.</summary>
    public int id;

    /// <summary>Id of the state whose activation enters the step.</summary>
    public string triggerState;

    /// <summary>FTE event (GameStateFTE.FTE_Event) that enters the step.</summary>
    public string triggerEvent;

    /// <summary>FTE event that finishes the step.</summary>
    public string finishEvent;

    /// <summary>
    /// The step is finished by the server ("fteStepFinish"; offline, by the canned replies), not by
    /// a click on the highlight. Online, requests sent during the step carry fteId, fteStep and
    /// fteStepCommit.
    /// </summary>
    public bool needServer;

    /// <summary>Sent as fteStepCommit with the requests of the step (online, needServer).</summary>
    public bool stepCommit;

    /// <summary>The step may be resumed after a restart (see prepare).</summary>
    public bool canContinue;

    public bool showGiftCard;

    /// <summary>Covers the screen under the tutorial overlays.</summary>
    public bool showMask;

    /// <summary>Finished as soon as it is entered; its postStep runs at once.</summary>
    public bool autoFinish;

    /// <summary>Party cells lose their rigidbodies while the step runs.</summary>
    public bool disableCellInParty;

    /// <summary>
    /// The highlighted target keeps handing its drags on to the list it is in
    /// (UINodeLockTarget.draglist); false stops that, so the list does not scroll.
    /// </summary>
    public bool isDragList = true;

    public bool done;

    /// <summary>String key of the guide text; no text shows no guide.</summary>
    public string guideMsg;

    /// <summary>Guide panel place: x, y the position, z, w the unified position.</summary>
    public Vector4 guidePos;

    /// <summary>Id of the node to highlight; "a:b" is node b under node a.</summary>
    public string highLight;

    /// <summary>How many levels above the highlighted node are lifted over the mask.</summary>
    public int highLightParent;

    /// <summary>Screen in which the highLightList nodes are looked up.</summary>
    public string highLighScreen;

    /// <summary>Nodes lifted above the mask with their clicks turned off.</summary>
    public List<string> highLightList = new List<string>();

    /// <summary>Added to the size of the highlight frame.</summary>
    public Vector2 sizeOffset;

    /// <summary>Highlight arrow: -1 on the left, 1 on the right, any other value none.</summary>
    public int arrowPos = -1;

    /// <summary>How to bring the player back to the step when it is resumed; may be null.</summary>
    public FTEPrevStep prepare;

    /// <summary>What follows when the step is finished; may be null.</summary>
    public FTEPostStep postStep;

    /// <summary>The drag the step asks for; null for a click step.</summary>
    public FTEDrag drag;
}

/// <summary>
/// Preparation of a step that can be resumed (canContinue): the state to go to, or the request to
/// send, so that the step's trigger comes again.
/// </summary>
public class FTEPrevStep
{
    public string gotoState;
    public string requestID;
}

/// <summary>
/// What follows a finished step: go to gotoState (clearing the stack when clearState), or else
/// push pushState, with param as the state's enter data; then send the FTE event postEvent.
/// </summary>
public class FTEPostStep
{
    public string gotoState;
    public string pushState;
    public bool clearState;
    public string postEvent;
    public object param;
}

/// <summary>
/// A drag the step asks for, from the node dragFrom to the node dragTarget (node ids such as
/// "CardList[0]"); an arrow shows the way.
/// </summary>
public class FTEDrag
{
    public string dragFrom;
    public string dragTarget;
}
