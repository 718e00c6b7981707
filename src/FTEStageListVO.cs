using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// The canned server replies of the offline tutorial for one race, read from
/// config/responeJson&lt;race&gt; (GameStateFTE.FTESelectRace). Where the online game would send a
/// request, the offline tutorial calls GameStateFTE.EmitFTEMsgs(stage, step), which replays the
/// messages kept here for that stage and step, in order, as if they had come from the network.
/// The file's shape (FTEMessageRecord writes the same shape when it records an online tutorial):
/// <code>
/// {
///   "stages": [
///     { "id": 1, "steps": [
///         { "id": 50, "msgs": [ { "id": "&lt;event id&gt;", "data": &lt;any JSON&gt; }, ... ] },
///         ...
///     ] },
///     ...
///   ]
/// }
/// </code>
/// A stage id is an FTEStage id. A step id is the number the caller passes: mostly the id of the
/// FTEStep during which the request goes out (50, 60, 70 ... 120, 150, 210, 250 of stage 1), else
/// a number of its own (105: the versus screen before the first boss; 200: the gacha list). Each
/// message is a reply message as the server sends it, {id, data}; the replies of a needServer step
/// hold the "fteStepFinish" message {fteId, fteStep} that finishes it. Only messages are replayed,
/// not store contents.
/// </summary>
public class FTEStageListVO
{
    public List<StageMsgs> stages = new List<StageMsgs>();

    /// <summary>The messages of one stage, by step.</summary>
    public class StageMsgs
    {
        public int id;
        public List<StepMsgs> steps = new List<StepMsgs>();
    }

    /// <summary>The messages replayed for one step, in order.</summary>
    public class StepMsgs
    {
        public int id;
        public List<JToken> msgs = new List<JToken>();
    }

    /// <summary>
    /// The messages kept for the stage and step, each {id, data}; null when there are none.
    /// </summary>
    public List<JToken> GetMsg(int stage, int step)
    {
        StepMsgs found = Find(stage, step, false);
        if (found == null || found.msgs == null || found.msgs.Count == 0)
        {
            return null;
        }
        return found.msgs;
    }

    /// <summary>
    /// Adds a message to those of the stage and step, after the ones already there.
    /// </summary>
    public void AddMsg(int stage, int step, JToken msg)
    {
        StepMsgs found = Find(stage, step, true);
        if (found.msgs == null)
        {
            found.msgs = new List<JToken>();
        }
        found.msgs.Add(msg);
    }

    private StepMsgs Find(int stage, int step, bool create)
    {
        if (stages == null)
        {
            if (!create)
            {
                return null;
            }
            stages = new List<StageMsgs>();
        }
        StageMsgs stageMsgs = null;
        foreach (StageMsgs s in stages)
        {
            if (s != null && s.id == stage)
            {
                stageMsgs = s;
                break;
            }
        }
        if (stageMsgs == null)
        {
            if (!create)
            {
                return null;
            }
            stageMsgs = new StageMsgs();
            stageMsgs.id = stage;
            stages.Add(stageMsgs);
        }
        if (stageMsgs.steps == null)
        {
            if (!create)
            {
                return null;
            }
            stageMsgs.steps = new List<StepMsgs>();
        }
        foreach (StepMsgs s in stageMsgs.steps)
        {
            if (s != null && s.id == step)
            {
                return s;
            }
        }
        if (!create)
        {
            return null;
        }
        StepMsgs stepMsgs = new StepMsgs();
        stepMsgs.id = step;
        stageMsgs.steps.Add(stepMsgs);
        return stepMsgs;
    }
}
