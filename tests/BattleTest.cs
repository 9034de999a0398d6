using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the start does and enters the battle; the engine's state is static.
/// </summary>
public abstract class BattleTest
{
    protected StringWriter output = new StringWriter();

    protected BattleTest()
    {
        System.Console.SetOut(output);
        System.Console.SetError(output);
        Game.Start();
        Game.Run("next");
    }

    protected static Manager manager { get { return GameObject.Find("Manager").GetComponent<Manager>(); } }

    protected static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    /// <summary>
    /// Queues the player's cards by id, as clicking them does, sets the enemy's health and presses fight.
    /// </summary>
    protected static void Fight(int enemyHealth, params int[] ids)
    {
        foreach (int id in ids)
            manager.CreateCard(id);
        manager.EnemyData.currentHealth = enemyHealth;
        Game.Run("fight");
    }

    protected static void FightWith(int enemyHealth, int id)
    {
        Fight(enemyHealth, Enumerable.Repeat(id, 8).ToArray());
    }

    /// <summary>
    /// Runs frames until each of count turns has resolved.
    /// </summary>
    protected static void Turns(int count)
    {
        for (int turn = 0; turn < count; turn++)
        {
            int round = manager.round1;
            for (int i = 0; i < 100 && manager.round1 == round; i++)
                PlayerLoop.Frame(Game.Step);
        }
    }

    protected static Card[] EnemyCards()
    {
        return manager.EnemyFightList.Select(c => c.GetComponent<CardDisplay>().card).ToArray();
    }
}
