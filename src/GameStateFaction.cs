/*
 * Builds four faction entries on each entry into the state and shows one per screen node. Each
 * entry pairs a card looked up by id with a localized name and a numeric faction id. The entries
 * go into a list that is written into the data store created in Initialize. OnEnter relies on that
 * store already existing. After the screen is pushed, each of four named nodes is linked to one
 * list index, and a "selectFaction" action on any of them pushes the "CardDesc" state with that
 * entry.
 */
using UnityEngine;
using System.Collections.Generic;
using FC;
using FC.Net;
using FC.State;
using FC.UI;
using FC.DS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
public class GameStateFaction : GameState
{
    public const string StateName = "FactionSelect";

    public override string id { get { return StateName; } }
    public virtual bool IsStatic { get { return false; } }

    UINode humanNode;
    UINode dwarfNode;
    UINode hobbitNode;
    UINode elfNode;

    public const string DataStoreFactions = "DataStoreFactions";

    public class FactionInfo
    {
        public string factionName;
        public int factionID;
        
        public DeckItemVO card;

        public FactionInfo(DeckItemVO data, string name, int faction)
        {
            this.factionName = name;
            this.factionID = faction;
            this.card = data;
        }

        public FactionInfo()
        {

        }
    }

    /// <summary>
    /// Reused across entries into the state; the order of the Add calls in OnEnter fixes each
    /// entry's index, which the "[n]" link paths depend on.
    /// </summary>
    public List<FactionInfo> dsFactions = new List<FactionInfo>();

    override public void Initialize()
    {
        CreateDataStoreClass<List<FactionInfo>>(DataStoreFactions);
    }

    override public void Dispose()
    {
        base.Dispose();
    }

    override public bool OnNetEvent(string id, JToken data)
    {
        return false;
    }

    override protected void OnEnter(System.Object data)
    {
        // Cleared first so that entering again does not append a second set of four and leave the
        // indices bound below pointing at stale entries.
        dsFactions.Clear();

        DeckItemVO card;

        // The entry for faction 3 is added first, so it sits at index 0 and is bound to the
        // "Human" node below.
        card = GDSUtil.GetCard("14005");
        dsFactions.Add(new FactionInfo(card, StringUtil.GetString("faction.name.3"), 3));

        card = GDSUtil.GetCard("24005");
        dsFactions.Add(new FactionInfo(card, StringUtil.GetString("faction.name.1"), 1));

        card = GDSUtil.GetCard("14004");
        dsFactions.Add(new FactionInfo(card, StringUtil.GetString("faction.name.2"), 2));

        card = GDSUtil.GetCard("24004");
        dsFactions.Add(new FactionInfo(card, StringUtil.GetString("faction.name.4"), 4));

        DataStore ds = GetDataStore(DataStoreFactions);
        // The whole list becomes the store's value, so the index paths used by the links resolve
        // into it.
        ds.SetValue(string.Empty, dsFactions);

        UIScreen screen = CreateScreen(StateName);
        PushScreen(screen);

        humanNode = screen.GetUINode("Human");
        dwarfNode = screen.GetUINode("Dwarf");
        hobbitNode = screen.GetUINode("Hobbit");
        elfNode = screen.GetUINode("Elf");

        // Path "[0]" selects the first list entry; the other nodes take "[1]" to "[3]" in the same
        // order as the Add calls.
        var link = DataLinkFaction.Link(humanNode, DataStoreFactions, "[0]");
        link.actions.On<FactionInfo>("selectFaction", OnSelect);

        link = DataLinkFaction.Link(dwarfNode, DataStoreFactions, "[1]");
        link.actions.On<FactionInfo>("selectFaction", OnSelect);

        link = DataLinkFaction.Link(hobbitNode, DataStoreFactions, "[2]");
        link.actions.On<FactionInfo>("selectFaction", OnSelect);

        link = DataLinkFaction.Link(elfNode, DataStoreFactions, "[3]");
        link.actions.On<FactionInfo>("selectFaction", OnSelect);
    }

    /// <summary>
    /// The selected entry is handed on unchanged as the data of the "CardDesc" state.
    /// </summary>
    void OnSelect(FactionInfo info)
    {
        PushState("CardDesc", info);
    }

    /// <summary>
    /// Pops the single screen that OnEnter pushed.
    /// </summary>
    override protected void OnLeave()
    {
        PopScreen();
    }

    override protected void OnShow()
    {
        // Runs each time the state is shown, so the shared background and the disabled menu are
        // set again after returning from "CardDesc".
        ActiveState("Background", "Art/Common/background/common_bg");
        DisableState("menu");
    }
}
