/*
 * Checks the battle's turn rules by starting fights at chosen enemy health, with restarts between
 * cases, then asserting on health, defense, poison and the enemy's hand. The expected values come
 * from the card stats in the class summary.
 */
using Xunit;

/// <summary>
/// The battle's rules, on the start's cards: 0 攻击 (priority 1, damage 3), 1 毒刃 (2, damage 1,
/// poison 3), 2 护盾 (1, defense 5), 4 打断 (4, interrupt); enemy sets by health out of 30: set 1
/// above 22 (攻击, 重击 in three slots, ...), set 2 above 15 (毒刃, 毒刃, 引爆 in two, ...), set 3
/// (护盾, 治疗 in two, ...).
/// </summary>
public class RuleTests : BattleTest
{
    [Fact]
    public void HigherPriorityActsFirst()
    {
        // Enemy health 20 selects set 2, so its 毒刃 (priority 2) hits before the player's 护盾
        // (priority 1): 30 - 1 = 29, then defense 5.
        FightWith(20, 2);
        Turns(1);
        Assert.Equal(29, manager.PlayerData.currentHealth);
        Assert.Equal(5, manager.PlayerData.defense);

        Game.Run("restart");
        FightWith(15, 1);
        Turns(1);
        Assert.Equal(14, manager.EnemyData.currentHealth);
        Assert.Equal(5, manager.EnemyData.defense);
    }

    [Fact]
    public void OnAPriorityTieTheFasterSideActsFirst()
    {
        // Both sides play priority-1 cards, so the player's shield lands first and absorbs the 3
        // damage (5 - 3 = 2). With enemy speed 9 after the restart, the attack lands first (30 - 3
        // = 27).
        FightWith(30, 2);
        Turns(1);
        Assert.Equal(30, manager.PlayerData.currentHealth);
        Assert.Equal(2, manager.PlayerData.defense);

        Game.Run("restart");
        manager.EnemyData.speed = 9;
        FightWith(30, 2);
        Turns(1);
        Assert.Equal(27, manager.PlayerData.currentHealth);
        Assert.Equal(5, manager.PlayerData.defense);
    }

    [Fact]
    public void PoisonTicksOncePerTurn()
    {
        FightWith(30, 1);
        Turns(2);
        Assert.Equal(27, manager.EnemyData.currentHealth);
        Assert.Equal(5, manager.EnemyData.posion);
    }

    [Fact]
    public void DefenseAbsorbsDamageAndHealingAddsHealth()
    {
        // Set 3 opens with 护盾. The player's attack takes 15 to 12, then the shield adds 5. Next it
        // spends 3 of that 5. The third attack uses the last 2 defense and 1 health before healing
        // adds 6.
        FightWith(15, 0);
        Turns(1);
        Assert.Equal(12, manager.EnemyData.currentHealth);
        Assert.Equal(5, manager.EnemyData.defense);
        Turns(1);
        Assert.Equal(12, manager.EnemyData.currentHealth);
        Assert.Equal(2, manager.EnemyData.defense);
        Turns(1);
        Assert.Equal(0, manager.EnemyData.defense);
        Assert.Equal(11 + 6, manager.EnemyData.currentHealth);
    }

    [Fact]
    public void SuperEffectDealsThreeTimesThePoisonAndClearsIt()
    {
        FightWith(20, 0);
        Turns(3);
        Assert.Equal(4, manager.PlayerData.posion);
        int health = manager.PlayerData.currentHealth;
        Turns(1);
        Assert.Equal(0, manager.PlayerData.posion);
        // With poison at 4, the expected loss is one tick of 1 plus three times the remaining 3.
        Assert.Equal(health - 1 - 3 * 3, manager.PlayerData.currentHealth);
    }

    [Fact]
    public void InterruptTurnsTheRestOfAPreparingCardIntoInterruptCard()
    {
        Fight(30, 0, 0, 4, 0, 0, 0, 0, 0);
        Turns(2);
        Assert.True(manager.EnemyData.isInterrupt);
        Turns(1);
        Game.Run("wait 0.5");
        Assert.Equal("被打断准备中", Text("EnemyMessage"));
        Assert.Same(manager.InterruptCard, EnemyCards()[0]);
        Assert.Same(manager.CardList.cards[1], EnemyCards()[1]);
        Turns(1);
        Assert.Equal(27, manager.PlayerData.currentHealth);
    }

    [Fact]
    public void EnemySetFollowsItsHealth()
    {
        // 23, 22, 16 and 15 test both edges of the strict "above 22" and "above 15" limits.
        foreach ((int health, CardList set) in new[] { (23, manager.ECList1), (22, manager.ECList2), (16, manager.ECList2), (15, manager.ECList3) })
        {
            Game.Run("restart");
            FightWith(health, 0);
            Assert.Equal(set.cards, EnemyCards());
        }
    }
}
