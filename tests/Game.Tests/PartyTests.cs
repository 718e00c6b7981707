/*
 * Drives the party screens of a logged-in game with clicks and drags, and checks the deck strings
 * sent with setDeck and the other requests. The last two tests call DeckColumnData directly, with
 * no game run. In the strings shown, a deck is twelve slots in three groups of four, with -1 for
 * an empty slot. A card of two cells leaves its following slot as a placeholder that also prints
 * -1.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The party (sidebar "party"): the editor, column drags, saved line-ups, card profile,
/// combo info and team bonus; and the squad column slot rules.
/// </summary>
[Collection("Engine")]
public class PartyTests
{
    private static GameRun OpenParty()
    {
        GameRun game = new GameRun();
        game.LogIn();
        game.Click("Menu_List[2]", "MainParty");
        return game;
    }

    [Fact]
    public void EditDragsASpareCardOntoASlotAndTheDeckIsSavedOnTheWayBack()
    {
        using (GameRun game = OpenParty())
        {
            game.Click("Menu_List[0]", "EditParty");
            Assert.True(FC.Facade.Instance.stateManager.GetState("UICursor").isShow);
            game.Click("Column1");
            // gid 8 (card 1004, level 2) onto the slot of gid 5 (1004, level 1).
            game.Drag("CardList[2]", "DeckColumn[1]");
            Assert.Equal("2", game.Text("DeckColumn[1]/cardLevel"));
            // The new card's stats count toward the squad's hit points at once, before anything is
            // sent.
            Assert.Equal("550", game.Text("squadHp"));

            // The deck goes out only on leaving the editor. The second group changes from 3,5 to
            // 3,8.
            game.Click("Menu_List[1]", "MainParty");
            Assert.Equal("1,2,-1,-1,3,8,-1,-1,6,7,-1,-1", game.Sent("setDeck")["deck"]);
        }
    }

    [Fact]
    public void EditRefusesASecondCopyOfACardInTheTeam()
    {
        using (GameRun game = OpenParty())
        {
            game.Click("Menu_List[0]", "EditParty");
            // gid 4 is a copy of card 1003, which squad 2 holds.
            game.Drag("CardList[0]", "DeckColumn[2]");
            // The duplicate is refused with a confirm dialog, and the target slot stays empty.
            game.RunUntil(() => game.Top == "confirmDialoge");
            Assert.Equal("deck.edittip.duplicated", game.Text("ConfirmDialoge_Desc"));
            Assert.True(string.IsNullOrEmpty(game.Text("DeckColumn[2]/cardName")));
        }
    }

    [Fact]
    public void AColumnDroppedOnAnotherSwapsWithIt()
    {
        using (GameRun game = OpenParty())
        {
            // Dropping the first column on table position 2 swaps the first and third groups. 1,2
            // and 6,7 trade places, and the middle group 3,5 stays.
            game.Drag("DeckColumn[0]", "MainParty_DeckTable[2]");
            // Here it is going home that sends setDeck.
            game.Click("Home", "chrome");
            Assert.Equal("6,7,-1,-1,3,5,-1,-1,1,2,-1,-1", game.Sent("setDeck")["deck"]);
        }
    }

    [Fact]
    public void TheSidebarComesBackWhenACardsProfileCloses()
    {
        using (GameRun game = OpenParty())
        {
            game.Click("DeckColumn[0]", "CardProfile");
            game.Click("ID_Close", "MainParty");
            // The test passes only if the sidebar's edit entry can still be clicked after the
            // profile has closed.
            game.Click("Menu_List[0]", "EditParty");
        }
    }

    [Fact]
    public void ACardOpensItsProfileItsComboTheComboInfoAndATeamBuffItsBonus()
    {
        using (GameRun game = OpenParty())
        {
            game.Click("DeckColumn[0]", "CardProfile");
            Assert.Equal("card.name.1001", game.Text("ID_Name"));
            game.Click("ComboList[0]/ComboPanel", "ComboInfo");
            Assert.Equal("skill.name.201", game.Text("ComboName"));
            Assert.False(GameStateComboInfo.isScreenClick);
            game.Click("close");
            game.Click("ID_Close", "MainParty");

            game.Click("TeamBuff[0]/ComboPanel", "TeamBonus");
            Assert.Equal("skill.name.301", game.Text("bonusName"));
        }
    }

    [Fact]
    public void SavePartyStoresTheLineUpInASlotAndBuysAnotherSlot()
    {
        using (GameRun game = OpenParty())
        {
            game.Click("Menu_List[2]", "SaveParty");
            game.Click("optionList[0]");
            game.Click("Save", "MainParty");
            // Saving into the first option slot sends setDeck with a profile whose deck array
            // holds the current slot values as strings.
            Assert.Contains("\"deck\":[\"1\",\"2\",\"-1\",\"-1\",\"3\",\"5\"", game.Sent("setDeck")["profile"]);

            game.Click("Menu_List[2]", "SaveParty");
            // Three of five save slots are in use. Buying the fourth option through the confirm
            // dialog raises it to 4 / 5 once the reply arrives.
            Assert.Equal("3 / 5", game.Text("tip"));
            game.Click("optionList[3]", "confirmDialoge");
            game.Click("ButtonOK");
            game.RunUntil(() => game.Text("tip") == "4 / 5");
            Assert.Equal("0", game.Sent("addNewDeckArchivesSlots")["partyType"]);
        }
    }

    /// <summary>
    /// A deck item with only its gid and cell count set. A cell count of 2 makes the card cover its
    /// own slot and the next.
    /// </summary>
    private static DeckItemVO Card(int gid, int cells)
    {
        DeckItemVO card = new DeckItemVO();
        card.gid = gid;
        card.cellCount = cells;
        return card;
    }

    [Fact]
    public void ASpecialCardTakesItsSlotAndTheNextAndNeverStartsInTheLast()
    {
        DeckColumnData column = new DeckColumnData();
        column.AddItem(Card(1, 2), 0);
        column.AddItem(null, 0);
        column.AddItem(Card(2, 1), 0);
        // Items fill the slots in order, and null leaves a slot empty. Slot 1 lies under card 1's
        // second cell, so it becomes a placeholder.
        column.AddItem(null, 0);

        Assert.True(column.itemDatas[1].isFakeData);
        Assert.Equal("1,-1,2,-1", column.ToStr());
        // With true, no slot is offered, because the only free slot is the last one. With false,
        // that last slot is offered.
        Assert.Empty(column.GetAvailableSlot(true));
        Assert.Same(column.itemDatas[3], Assert.Single(column.GetAvailableSlot(false)));
        column.itemDatas[3].SetData(Card(3, 1));
        // With slot 3 filled, no free slot is left.
        Assert.True(column.IsFullColumn());
    }

    [Fact]
    public void ACardMovedOntoAnotherSlotSwapsAndPushesOutWhatNoLongerFits()
    {
        DeckColumnData column = new DeckColumnData();
        column.AddItem(Card(1, 1), 0);
        column.AddItem(Card(2, 1), 0);
        column.AddItem(Card(3, 2), 0);
        column.AddItem(null, 0);

        column.itemDatas[0].isReplaceSelected = true;
        // Slot 0 is selected and replaced onto slot 1, so cards 1 and 2 swap. 1,2,3,-1 becomes
        // 2,1,3,-1, and nothing is pushed out.
        Assert.Empty(column.ReplaceData(column.itemDatas[1]));
        Assert.Equal("2,1,3,-1", column.ToStr());

        // Card 3 takes two cells and cannot start in the last slot: it leaves the column.
        column.ResetColumnState();
        column.itemDatas[3].isReplaceSelected = true;
        List<DeckItemVO> pushedOut = column.ReplaceData(column.itemDatas[0]);
        Assert.Equal(3, Assert.Single(pushedOut).gid);
        // Before this move the column was 2,1,3,-1, with card 3 spanning slots 2 and 3. Card 3 is
        // returned, card 2 ends in slot 2 and slot 0 is left empty.
        Assert.Equal("-1,1,2,-1", column.ToStr());
    }
}
