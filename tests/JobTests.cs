/*
 * Drives the battle through Game.Run commands and direct PlayerLoop frames, each test starting in
 * the battle scene that the BattleTest constructor loads. The tests check the texts, pools, slot
 * lists and data that the scene leaves behind. The scene, time and tween lists are static, so
 * tests run one at a time, and those that draw at random restart the scene between draws. Timings
 * count Game.Step frames: "wait S" runs S / Step frames plus one more.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// One test a job of the game, through the commands of the start.
/// </summary>
public class JobTests : BattleTest
{
    [Fact]
    public void ScenesLoadByBuildIndex()
    {
        Manager battle = manager;
        // The battle scene is the last build index, so "next" asks for index 2, which gets an
        // error line while the scene and its Manager stay.
        Game.Run("next");
        Assert.Same(battle, manager);
        Assert.Contains("build index 2", output.ToString());

        manager.PlayerData.currentHealth = 3;
        Game.Run("restart");
        Assert.Equal("30", Text("PlayerHealthText"));

        // Time is stopped before leaving, so the test can check that going back to the start scene
        // sets it to 1 again.
        Time.timeScale = 0.0f;
        Game.Run("last");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1.0f, Time.timeScale);

        bool quit = false;
        Application.quitting += () => quit = true;
        Game.Run("quit");
        Assert.True(quit);
    }

    [Fact]
    public void PoolHoldsCardZeroAndFourOtherDistinctCards()
    {
        // The pool is drawn at random, so twenty draws make a shape that holds only by chance
        // unlikely to pass.
        for (int draw = 0; draw < 20; draw++)
        {
            Game.Run("restart");
            Transform pool = GameObject.Find("CardPool").transform;
            int[] ids = Enumerable.Range(0, pool.childCount).Select(i => pool.GetChild(i).GetComponent<CardDisplay>().card.id).ToArray();
            Assert.Equal(5, ids.Length);
            Assert.Equal(0, ids[0]);
            Assert.Equal(5, ids.Distinct().Count());
        }
        Transform shown = GameObject.Find("CardPool").transform.GetChild(4);
        Card card = shown.GetComponent<CardDisplay>().card;
        // The label children are read in the order CardPrefab makes them.
        string[] texts = Enumerable.Range(0, 4).Select(i => shown.GetChild(i).GetComponent<UnityEngine.UI.Text>().text).ToArray();
        Assert.Equal(new[] { card.cardName, card.round.ToString(), card.priority.ToString(), card.effect }, texts);
    }

    [Fact]
    public void ClickAddsPrepareSlotsThenTheActingSlotUpToEight()
    {
        // Card 6 takes three rounds and is put into pool slot 1 so that the click is predictable:
        // two prepare slots, then one fight slot.
        GameObject.Find("CardPool").transform.GetChild(1).GetComponent<CardDisplay>().card = manager.CardList.cards[6];
        Game.Run("click 1");
        Assert.Contains("(sound) ClickAudio", output.ToString());
        Assert.Equal(new[] { true, true, false }, manager.FightList.Select(c => c.GetComponent<CardDisplay>().isPrepare));
        Assert.All(manager.FightList, c => Assert.Same(manager.CardList.cards[6], c.GetComponent<CardDisplay>().card));

        Game.Run("click 1");
        // A third click would bring the count to 9, past eight, so the expected count stays at 6.
        Game.Run("click 1");
        Assert.Equal(6, manager.FightList.Count);
        Assert.Equal(6, GameObject.Find("FightPool").transform.childCount);
    }

    [Fact]
    public void ClearEmptiesTheFightPool()
    {
        Game.Run("click 0");
        Game.Run("click 0");
        Game.Run("clear");
        Assert.Empty(manager.FightList);
        Assert.Equal(0, GameObject.Find("FightPool").transform.childCount);
    }

    [Fact]
    public void FightStartsOnlyWithEightSlots()
    {
        // With only seven slots queued, fight is expected not to start and the enemy gets no
        // sequence.
        Fight(30, 0, 0, 0, 0, 0, 0, 0);
        Assert.False(manager.isFight);
        Assert.Empty(manager.EnemyFightList);

        manager.CreateCard(0);
        manager.PlayerData.posion = 4;
        manager.EnemyData.defense = 3;
        Game.Run("fight");
        Assert.True(manager.isFight);
        Assert.Equal(0, manager.PlayerData.posion);
        Assert.Equal(0, manager.EnemyData.defense);
        Assert.Equal(manager.ECList1.cards, EnemyCards());
        Assert.Equal(manager.EFList1.Select(c => c.GetComponent<CardDisplay>().isPrepare), manager.EnemyFightList.Select(c => c.GetComponent<CardDisplay>().isPrepare));

        // Pressing fight during a fight is expected to leave the enemy sequence as it was.
        Game.Run("fight");
        Assert.Equal(manager.ECList1.cards, EnemyCards());
    }

    [Fact]
    public void EachIntervalResolvesOneTurn()
    {
        FightWith(30, 0);
        // Both sides open with card 0, which deals 3 damage, so each health goes from 30 to 27.
        Turns(1);
        Assert.Contains("(sound) AttackAudio", output.ToString());
        Assert.Equal("1", Text("RoundMessage"));
        Assert.Equal("27", Text("EnemyHealthText"));
        Assert.Equal("27", Text("PlayerHealthText"));
        Assert.Equal("testObject(Clone)", GameObject.Find("PlayerHealthText").transform.GetChild(0).gameObject.name);
        Game.Run("wait 0.2");
        // The arguments are swapped on purpose: the text typed so far must be a prefix of the full
        // message.
        Assert.StartsWith(Text("PlayerMessage"), "使用了攻击3");
        Assert.NotEqual("使用了攻击3", Text("PlayerMessage"));
        Game.Run("wait 0.3");
        Assert.Equal("使用了攻击3", Text("PlayerMessage"));

        Turns(1);
        Game.Run("wait 0.5");
        Assert.Equal("2", Text("RoundMessage"));
        Assert.Equal("重击准备中", Text("EnemyMessage"));
    }

    [Fact]
    public void LastTurnStopsTheFightAndDrawsANewPool()
    {
        FightWith(30, 0);
        GameObject first = GameObject.Find("CardPool").transform.GetChild(0).gameObject;
        // Eight slots resolve in eight turns; the ninth wait is expected to find the fight over
        // and a new pool of five drawn.
        Turns(9);
        Assert.False(manager.isFight);
        Assert.Equal("0", Text("RoundMessage"));
        Transform pool = GameObject.Find("CardPool").transform;
        Assert.Equal(5, pool.childCount);
        Assert.NotSame(first, pool.GetChild(0).gameObject);
    }

    [Fact]
    public void ZeroHealthShowsThePanelAndStopsTime()
    {
        FightWith(30, 0);
        // Three health is exactly one hit of card 0, so the first turn ends the game and the round
        // count stays at 1.
        manager.EnemyData.currentHealth = 3;
        Turns(1);
        Game.Run("wait 2");
        Assert.Equal("你赢了", Text("OverText"));
        Assert.Equal(1, manager.round1);

        Game.Run("restart");
        FightWith(30, 0);
        manager.PlayerData.currentHealth = 3;
        Turns(1);
        Game.Run("wait 2");
        Assert.Equal("你输了", Text("OverText"));
        Assert.Equal(0.0f, Time.timeScale);
        Assert.Equal(1, manager.round1);
    }

    [Fact]
    public void RandomFillsTheEnemySequenceToEightSlots()
    {
        for (int draw = 0; draw < 20; draw++)
        {
            Game.Run("restart");
            Game.Run("random");
            var slots = manager.EnemyFightList.Select(c => c.GetComponent<CardDisplay>()).ToList();
            Assert.Equal(8, slots.Count);
            // Each card is expected to fill as many consecutive slots as it has rounds, with only
            // the last of them not marked prepare.
            for (int i = 0; i < 8; i += slots[i].card.round)
            {
                for (int j = 0; j < slots[i].card.round; j++)
                {
                    Assert.Same(slots[i].card, slots[i + j].card);
                    Assert.Equal(j < slots[i].card.round - 1, slots[i + j].isPrepare);
                }
            }
        }
    }

    [Fact]
    public void JeerTogglesThePanelAndTypesItsText()
    {
        Game.Run("jeer");
        Game.Run("wait 0.5");
        // After about half of the typing time, only part of the text is expected, from 1 to 5
        // characters.
        Assert.InRange(Text("JeerText").Length, 1, 5);
        Assert.StartsWith(Text("JeerText"), "你死到临头了");
        Game.Run("wait 0.5");
        Assert.Equal("你死到临头了", Text("JeerText"));
        Game.Run("jeer");
        // Find sees only active objects, so null here means the second jeer hid the panel.
        Assert.Null(GameObject.Find("JeerPanel"));
    }

    [Fact]
    public void AttackFliesFromThePlayerToTheEnemyAndIsGone()
    {
        Transform player = GameObject.Find("PlayerHealthText").transform;
        Game.Run("attack");
        Transform flying = player.GetChild(0);
        Game.Run("wait 1");
        // After one second the flying clone is expected to sit on the enemy health text and still
        // be a child of the player's text; 0.1 s later it is gone.
        Assert.Equal(GameObject.Find("EnemyHealthText").transform.position, flying.position);
        Assert.Equal(1, player.childCount);
        Game.Run("wait 0.1");
        Assert.Equal(0, player.childCount);
    }

    [Fact]
    public void DataOutlivesSceneLoads()
    {
        PlayerData data = manager.PlayerData;
        data.coins = 7;
        Game.Run("last");
        Game.Run("next");
        // The same asset instance is expected after leaving and reloading the battle, with its
        // changed field intact.
        Assert.Same(data, manager.PlayerData);
        Assert.Equal(7, manager.PlayerData.coins);
    }
}
