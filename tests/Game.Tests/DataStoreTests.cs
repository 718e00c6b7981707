/*
 * DataStoreManager is built without an engine, so these tests do not join the Engine collection.
 * JSON stores and class stores are read and written by paths of dotted names and [i] indexes.
 * Subscriber records each changed path it hears, with "*" for a null change.
 */
using System.Collections.Generic;
using FC.DS;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Store paths as the game reads and writes them, and subscribers hearing the changes.
/// </summary>
public class DataStoreTests
{
    private class Subscriber : DataSubscriber
    {
        public string path;
        public List<string> heard = new List<string>();

        public string SubscribedPath { get { return path; } }

        public void OnDataStoreChanged(DataStore ds, string changed)
        {
            // A null change means the whole store changed. It is recorded as "*" so it can be told
            // apart from the empty path of a whole-document set.
            heard.Add(changed ?? "*");
        }
    }

    public class Guild
    {
        public string name;
        public List<DeckItem> members = new List<DeckItem>();
    }

    public class DeckItem
    {
        public int level;
    }

    [Fact]
    public void JsonAndClassStoresReadAndWriteTheirPaths()
    {
        DataStoreManager manager = new DataStoreManager(null);
        DataStore json = manager.CreateDataStoreJson("playerinfo");
        // An empty path sets the whole document from a JSON string. The quoted "120" still reads
        // back as the int 120.
        manager.SetValue<string>("playerinfo", string.Empty, "{\"gold\": \"120\", \"beginoffer\": {\"reward\": [{\"extra\": {\"id\": 4}}]}}");
        // Writing below "battle", which does not exist yet, creates the path on the way, as the
        // read back shows.
        json.SetValue("battle.selfSquads.squad_0.HP", 80);
        // Setting index 2 of a missing array works, and an index past what was set reads as null.
        json.SetValue("cards[2]", JObject.Parse("{\"id\": 7}"));

        Assert.Equal(120, json.GetValue<int>("gold"));
        Assert.Equal(4, json.GetValue<int>("beginoffer.reward[0].extra.id"));
        Assert.Equal(80, json.GetValue<int>("battle.selfSquads.squad_0.HP"));
        Assert.Equal(7, json.GetValue<int>("cards[2].id"));
        Assert.Null(json.GetValue("cards[5]"));
        // The manager hands back the raw JSON token, not a converted value.
        Assert.IsType<JValue>(manager.GetValue("playerinfo", "gold"));

        DataStoreClass<Guild> store = manager.CreateDataStoreClass<Guild>("guild");
        store.SetValue("name", "Iron Wolves");
        store.data.members.Add(new DeckItem { level = 3 });
        Assert.Equal("Iron Wolves", store.GetValue<string>("name"));
        Assert.Equal(3, store.GetValue<int>("members[0].level"));
        // The class store returns the object's own list, not a copy, so changes to store.data show
        // through paths.
        Assert.Same(store.data.members, store.GetValue("members"));
    }

    [Fact]
    public void SubscribersHearChangesOnTheirPathAndNotifyChangedEvenAfterTheStoreIsMadeAgain()
    {
        DataStoreManager manager = new DataStoreManager(null);
        Subscriber gold = new Subscriber { path = "gold" };
        Subscriber cards = new Subscriber { path = "cards[1].level" };
        // Both subscriptions are made before the store exists.
        manager.Subscribe("playerinfo", gold);
        manager.Subscribe("playerinfo", cards);

        DataStore ds = manager.CreateDataStoreJson("playerinfo");
        ds.SetValue(string.Empty, "{\"gold\": 1, \"cards\": [{}, {\"level\": 1}]}");
        ds.SetValue("gold", 2);
        ds.SetValue("cards[0].level", 5);
        manager.DeleteDataStore("playerinfo");
        manager.CreateDataStoreJson("playerinfo").NotifyChanged(null);

        // gold hears "" from the whole-document set and "gold" from its own path. It does not hear
        // "cards[0].level", a path it does not watch. It hears "*" from the store made again after
        // the delete, so the subscription outlived DeleteDataStore.
        Assert.Equal(new[] { "", "gold", "*" }, gold.heard);
        // cards watches cards[1].level, so writes to gold and to cards[0] pass it by. It hears
        // only the whole-document set and the null notice.
        Assert.Equal(new[] { "", "*" }, cards.heard);
    }
}
