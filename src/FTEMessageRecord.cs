using System.Collections.Generic;
using FC;
using FC.Net;
using Newtonsoft.Json.Linq;

/// <summary>
/// Records the server replies of the online tutorial by tutorial step, in the shape of the canned
/// replies of the offline tutorial (FTEStageListVO, config/responeJson&lt;race&gt;). The tutorial
/// runs online only for test accounts (GameStateFTE.m_bOffline false). There SetFTEStep marks
/// each step the tutorial enters (or the number of its own that the offline tutorial replays
/// under), and the messages of each reply to a request sent during it are kept under that stage
/// and step: the messages that GameStateFTE.EmitFTEMsgs(stage, step) replays at the same place
/// offline. Flush, when a stage is complete, writes out everything recorded so far as the text
/// of the canned reply file. Offline, and outside a running tutorial stage, nothing is recorded.
/// </summary>
public static class FTEMessageRecord
{
    private static int stage_;
    private static int step_;
    private static bool recording_;

    private static FTEStageListVO record_ = new FTEStageListVO();

    // The stage and step at the time each request went out, until its reply was handled.
    private static Dictionary<Request, int[]> sentAt_ = new Dictionary<Request, int[]>();

    // Messages handed out since the last reply ended: the messages of the reply being handled.
    private static List<JToken> pending_ = new List<JToken>();

    private static EventEmitter listenedTo_;

    /// <summary>
    /// The tutorial is at this stage and step: replies to requests sent from now on are recorded
    /// under them. Ignored offline and when the stage has no step left to run.
    /// </summary>
    public static void SetFTEStep(int stageId, int stepId)
    {
        if (GameStateFTE.m_bOffline || !GameStateFTE.IsInFTEStep(stageId))
        {
            return;
        }
        Listen();
        stage_ = stageId;
        step_ = stepId;
        recording_ = true;
    }

    /// <summary>
    /// A stage is complete: logs everything recorded so far as the text of
    /// config/responeJson&lt;race&gt;, and records nothing more until the next SetFTEStep. Requests
    /// still out (such as completeFTE) are not recorded.
    /// </summary>
    public static void Flush()
    {
        recording_ = false;
        sentAt_.Clear();
        pending_.Clear();
        if (record_.stages.Count == 0)
        {
            return;
        }
        FC.Debug.Log("FTE replies recorded for config/responeJson{0}: {1}", PlayerInfoUtil.race,
            JSON.SerializeObject(record_));
    }

    private static void Listen()
    {
        EventEmitter emitter = Facade.Instance.emitter;
        if (listenedTo_ == emitter)
        {
            return;
        }
        listenedTo_ = emitter;
        emitter.On<Request, bool>("OnNetRequest", OnNetRequest);
        emitter.On<ResponseHead, JToken>("OnNetEvent", OnNetEvent);
    }

    /// <summary>
    /// A request went out (begin) or its reply was handled. The messages of a reply come just
    /// before its end notice, so they are filed then, under the step the request went out in.
    /// </summary>
    private static void OnNetRequest(Request request, bool begin)
    {
        if (request == null)
        {
            return;
        }
        if (begin)
        {
            if (recording_)
            {
                sentAt_[request] = new int[] { stage_, step_ };
            }
            return;
        }
        int[] key;
        if (sentAt_.TryGetValue(request, out key))
        {
            sentAt_.Remove(request);
            foreach (JToken msg in pending_)
            {
                record_.AddMsg(key[0], key[1], msg);
            }
        }
        pending_.Clear();
    }

    private static void OnNetEvent(ResponseHead head, JToken data)
    {
        if (sentAt_.Count == 0)
        {
            return;
        }
        JObject msg = new JObject();
        msg["id"] = head != null ? head.id : null;
        msg["data"] = data != null ? data.DeepClone() : JValue.CreateNull();
        pending_.Add(msg);
    }
}
