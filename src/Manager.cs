/*
 * Runs the battle: the player fills eight slots through CreateCard, Fighting builds the enemy
 * queue from one of three card lists chosen by enemy health, and Update then calls Fight every
 * intervalTime seconds. Each tick applies posion, resolves both front slots in priority and then
 * speed order through UseCard and EnemyUseCard, and removes them. An empty player queue ends the
 * fight and redeals the draw pool through CreateCard. PlayerData and EnemyData hold the shared
 * stats, UpdateUI mirrors them to the texts, and Update freezes time once either health reaches
 * zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Manager : MonoBehaviour
{
    public AudioSource BGMAudioSource;
    public AudioSource ClickAudioSource;
    public AudioSource AttackAudioSource;
    public GameObject testObject;
    public GameObject jeerPanl;//支援文字panl
    public GameObject panl;//胜负面板
    /// <summary>
    /// Player slot queue with the next slot at index 0; a card of round r takes r entries, r-1
    /// prepare slots followed by its playable slot.
    /// </summary>
    public List<GameObject> FightList = new List<GameObject>();
    /// <summary>
    /// Enemy queue in the same layout; Fight reads its front whenever FightList is non-empty, so it
    /// must be at least as long as FightList.
    /// </summary>
    public List<GameObject> EnemyFightList = new List<GameObject>();

    private CreateCard Create;
    public PlayerData PlayerData, EnemyData;//双方玩家的数据
    /// <summary>
    /// Card data written into an interrupted side's pending slots by UseCard and EnemyUseCard.
    /// </summary>
    public Card InterruptCard;
    public Text OverText, JeerText, testText;//胜负显示/感叹文字/轮次测试
    public Text RoundMessage, PlayerMessage, EnemyMessage;//轮次/双方回合信息
    public Text PlayerHealthText, EnemyHealthText, PlayerPosionText, EnemyPosionText, PlayerDefenseText, EnemyDefenseText; //双方生命等等的文字

    public Transform FightPool;//牌槽
    public GameObject FightCard;//正常牌
    public GameObject PrepareCard;//准备牌
    public CardList CardList;//玩家牌库牌组
    public CardList EnemyCardList;//对方牌库牌组
    /// <summary>
    /// Working copy refilled from ECList1, ECList2 or ECList3 by Fighting before CreatEnemyList
    /// reads it.
    /// </summary>
    public CardList ECList;//对方即将使用的牌组
    public CardList ECList1, ECList2, ECList3;//对方剩余血量牌组
    /// <summary>
    /// Template slots whose isPrepare flags decide, index by index, whether CreatEnemyList spawns a
    /// prepare or a normal card; Fighting points it at EFList1, EFList2 or EFList3.
    /// </summary>
    public List<GameObject> EFList = new List<GameObject>();//对方即将使用牌组
    public List<GameObject> EFList1 = new List<GameObject>();
    public List<GameObject> EFList2 = new List<GameObject>();
    public List<GameObject> EFList3 = new List<GameObject>();

    public bool isFight = false;//开始战斗
    /// <summary>
    /// Time.time of the last tick; it is scaled time, so a timeScale of 0 stops the clock and with
    /// it all ticks.
    /// </summary>
    private float lastRoundTime;//轮次计时器
    private float currentTime;//轮次计时器
    public float intervalTime;//轮次间隔
    /// <summary>
    /// Ticks in the current fight; Fight increments it and the end-of-fight branch sets it back to
    /// 0.
    /// </summary>
    public int round1;//轮次
    void Start()
    {
        // Time.timeScale is global and survives a scene reload, so the 0 set at game over must be
        // undone here.
        Time.timeScale = 1.0f;
        Create = GetComponent<CreateCard>();
        // PlayerData and EnemyData are assets, so values left by an earlier scene are reset before
        // the first UpdateUI.
        PlayerData.currentHealth = PlayerData.maxHealth;
        EnemyData.currentHealth = EnemyData.maxHealth;
        PlayerData.posion = 0;
        EnemyData.posion = 0;
        PlayerData.defense = 0;
        EnemyData.defense = 0;
        UpdateUI();
        lastRoundTime = Time.time;
    }

    void Update()
    {
        //验证胜负
        if (PlayerData.currentHealth <= 0)
        {
            // Checked every frame and both checks run, so when both healths are at or below zero
            // the win text, written second, is the one shown.
            OverText.text = "你输了";
            panl.SetActive(true);
            // Freezing timeScale also halts Time.time, so the tick condition below can no longer
            // become true.
            Time.timeScale = 0.0f;

        }
        if (EnemyData.currentHealth <= 0)
        {
            OverText.text = "你赢了";
            panl.SetActive(true);
            Time.timeScale = 0.0f;
        }
        currentTime = Time.time;
        // Fires on the first frame after more than intervalTime has passed; with intervalTime 1
        // and the last tick at 3.0, the next fires on the first frame past 4.0.
        if (isFight && currentTime - lastRoundTime > intervalTime)
        {
            Fight();
            lastRoundTime = currentTime;
        }
    }
    public void Fight()//战斗
    {
        UpdateUI();
       
            // An empty FightList means every slot has resolved, so the else branch ends the fight
            // one interval after the last card.
            if (FightList.Count > 0)//战斗环节
            {
                AttackAudioSource.Play();
                round1++;
                //中毒效果
                if (PlayerData.posion >= 1)
                {
                    // Posion acts before any card each tick and ignores defense: each side with
                    // posion loses 1 health and 1 posion, so 3 posion costs 3 health over three
                    // ticks.
                    PlayerData.currentHealth--;
                    PlayerData.posion--;
                    UpdateUI();
                }
                if (EnemyData.posion >= 1)
                {
                    EnemyData.currentHealth--;
                    EnemyData.posion--;
                    UpdateUI();
                }


                // Higher priority acts first. Order matters because the first side's interrupt can
                // rewrite the other side's pending slots before they resolve.
                if (FightList[0].GetComponent<CardDisplay>().card.priority > EnemyFightList[0].GetComponent<CardDisplay>().card.priority)
                {
                    // A prepare slot only marks its side as interruptible until the opponent's
                    // next played card.
                    if (FightList[0].GetComponent<CardDisplay>().isPrepare == true)
                    {
                        PlayerData.isInterrupt = true;
                        PlayerMessage.text = FightList[0].GetComponent<CardDisplay>().card.cardName + "准备中";
                    }
                    else
                    {
                        UseCard(FightList[0]);
                        UpdateUI();
                        // The message reads FightList[0] before removal; after RemoveAt, index 0
                        // is already the next slot.
                        PlayerMessage.text = "使用了" + FightList[0].GetComponent<CardDisplay>().card.cardName + FightList[0].GetComponent<CardDisplay>().card.damage;
                    }
                    // Destroy takes effect at the end of the frame, but RemoveAt drops the
                    // reference at once, and that is what advances the queue.
                    Destroy(FightList[0]);
                    FightList.RemoveAt(0);


                    if (EnemyFightList[0].GetComponent<CardDisplay>().isPrepare == true)
                    {
                        EnemyData.isInterrupt = true;
                        EnemyMessage.text = EnemyFightList[0].GetComponent<CardDisplay>().card.cardName + "准备中";
                    }
                    else
                    {
                        EnemyUseCard(EnemyFightList[0]);
                        UpdateUI();
                        EnemyMessage.text = "使用了" + EnemyFightList[0].GetComponent<CardDisplay>().card.cardName + EnemyFightList[0].GetComponent<CardDisplay>().card.damage;
                    }
                    Destroy(EnemyFightList[0]);
                    EnemyFightList.RemoveAt(0);


                }
                else if (FightList[0].GetComponent<CardDisplay>().card.priority < EnemyFightList[0].GetComponent<CardDisplay>().card.priority)
                {
                    // The enemy has the higher priority, so its front slot resolves before the
                    // player's.
                    if (EnemyFightList[0].GetComponent<CardDisplay>().isPrepare == true)
                    {
                        EnemyData.isInterrupt = true;
                        EnemyMessage.text = EnemyFightList[0].GetComponent<CardDisplay>().card.cardName + "准备中";
                    }
                    else
                    {
                        EnemyUseCard(EnemyFightList[0]);
                        UpdateUI();
                        EnemyMessage.text = "使用了" + EnemyFightList[0].GetComponent<CardDisplay>().card.cardName + EnemyFightList[0].GetComponent<CardDisplay>().card.damage;
                    }
                    Destroy(EnemyFightList[0]);
                    EnemyFightList.RemoveAt(0);


                    if (FightList[0].GetComponent<CardDisplay>().isPrepare == true)
                    {
                        PlayerData.isInterrupt = true;
                        PlayerMessage.text = FightList[0].GetComponent<CardDisplay>().card.cardName + "准备中";
                    }
                    else
                    {
                        UseCard(FightList[0]);
                        UpdateUI();
                        PlayerMessage.text = "使用了" + FightList[0].GetComponent<CardDisplay>().card.cardName + FightList[0].GetComponent<CardDisplay>().card.damage;
                    }
                    Destroy(FightList[0]);
                    FightList.RemoveAt(0);
                }
                else if (FightList[0].GetComponent<CardDisplay>().card.priority == EnemyFightList[0].GetComponent<CardDisplay>().card.priority)
                {
                    // Equal priority: speed breaks the tie, and >= gives the player the turn when
                    // speeds match.
                    if (PlayerData.speed >= EnemyData.speed)
                    {
                        if (FightList[0].GetComponent<CardDisplay>().isPrepare == true)
                        {
                            PlayerData.isInterrupt = true;
                            PlayerMessage.text = FightList[0].GetComponent<CardDisplay>().card.cardName + "准备中";
                        }
                        else
                        {
                            UseCard(FightList[0]);
                            UpdateUI();
                            PlayerMessage.text = "使用了" + FightList[0].GetComponent<CardDisplay>().card.cardName + FightList[0].GetComponent<CardDisplay>().card.damage;
                        }
                        Destroy(FightList[0]);
                        FightList.RemoveAt(0);

                        if (EnemyFightList[0].GetComponent<CardDisplay>().isPrepare == true)
                        {
                            EnemyData.isInterrupt = true;
                            EnemyMessage.text = EnemyFightList[0].GetComponent<CardDisplay>().card.cardName + "准备中";
                        }
                        else
                        {
                            EnemyUseCard(EnemyFightList[0]);
                            UpdateUI();
                            EnemyMessage.text = "使用了" + EnemyFightList[0].GetComponent<CardDisplay>().card.cardName + EnemyFightList[0].GetComponent<CardDisplay>().card.damage;
                        }
                        Destroy(EnemyFightList[0]);
                        EnemyFightList.RemoveAt(0);
                    }
                    else
                    {
                        // Enemy is faster: the same steps as above, with the enemy resolving
                        // first.
                        if (EnemyFightList[0].GetComponent<CardDisplay>().isPrepare == true)
                        {
                            EnemyData.isInterrupt = true;
                            EnemyMessage.text = EnemyFightList[0].GetComponent<CardDisplay>().card.cardName + "准备中";
                        }
                        else
                        {
                            EnemyUseCard(EnemyFightList[0]);
                            UpdateUI();
                            EnemyMessage.text = "使用了" + EnemyFightList[0].GetComponent<CardDisplay>().card.cardName + EnemyFightList[0].GetComponent<CardDisplay>().card.damage;
                        }
                        Destroy(EnemyFightList[0]);
                        EnemyFightList.RemoveAt(0);


                        if (FightList[0].GetComponent<CardDisplay>().isPrepare == true)
                        {
                            PlayerData.isInterrupt = true;
                            PlayerMessage.text = FightList[0].GetComponent<CardDisplay>().card.cardName + "准备中";
                        }
                        else
                        {
                            UseCard(FightList[0]);
                            UpdateUI();
                            PlayerMessage.text = "使用了" + FightList[0].GetComponent<CardDisplay>().card.cardName + FightList[0].GetComponent<CardDisplay>().card.damage;
                        }
                        Destroy(FightList[0]);
                        FightList.RemoveAt(0);
                    }
                }

                UpdateUI();

            //文本动画
            DOTween.Sequence().Append(PlayerMessage.DOText("", 0.0f));
            DOTween.Sequence().Append(PlayerMessage.DOText(PlayerMessage.text, 0.5f));
            DOTween.Sequence().Append(EnemyMessage.DOText("", 0.0f));
            DOTween.Sequence().Append(EnemyMessage.DOText(EnemyMessage.text, 0.5f));
        }
        else//战斗后重置牌组等等
        {
            // Fight over: reset the round count, stop ticking and replace the draw pool with a
            // fresh deal.
            round1 = 0;
            isFight = false;
            // The bound is rangeCard.Count because RangeCard spawns one object per entry, so Cards
            // has the same length; each pass removes the front.
            for (int i = 0; i < Create.rangeCard.Count; i++)
            {
                Destroy(Create.Cards[0]);
                Create.Cards.RemoveAt(0);
            }
            // Both lists are emptied first because RangeCard appends to them and seeds rangeCard
            // with 0 again.
            Create.rangeCard.Clear();
            Create.Cards.Clear();
            Create.RangeCard();
            UpdateUI();
        }
    }
    /// <summary>
    /// Starts a fight only when all eight slots are filled and no fight is running.
    /// </summary>
    public void Fighting()//开始战斗
    {
        if (FightList.Count == 8 && !isFight)
        {
            // Posion and defense reset at each fight start, while health carries over from the
            // previous fight.
            PlayerData.posion = 0; EnemyData.posion = 0;
            PlayerData.defense = 0; EnemyData.defense = 0;
            // Enemy phase by health with integer maths: maxHealth 30 gives thresholds 22 and 15,
            // so 23 or more uses ECList1, 16 to 22 uses ECList2, and 15 or less uses ECList3.
            if (EnemyData.currentHealth > (EnemyData.maxHealth * 3 / 4))
            {
                ECList.cards.Clear();
                // Copies the Card references, so clearing ECList at the next fight leaves ECList1
                // intact.
                ECList1.cards.ForEach(i => ECList.cards.Add(i));
                // EFList1 must have at least as many slots as ECList1 has cards, because
                // CreatEnemyList indexes both in step.
                EFList = EFList1;
                CreatEnemyList();
            }
            else if (EnemyData.currentHealth > (EnemyData.maxHealth / 2))
            {
                ECList.cards.Clear();
                ECList2.cards.ForEach(i => ECList.cards.Add(i));
                EFList = EFList2;
                CreatEnemyList();
            }
            else
            {
                ECList.cards.Clear();
                ECList3.cards.ForEach(i => ECList.cards.Add(i));
                EFList = EFList3;
                CreatEnemyList();
            }
            UpdateUI();
            // Set last, so ticking starts only once both queues exist; lastRoundTime is not reset,
            // so the first tick can come on the next frame if more than intervalTime has passed
            // since the last tick.
            isFight = true;
        }
    }
    //使用卡牌部分
    public void CreateCard(int id)//选择卡牌
    {
        // A card of round r needs r free slots: with 6 filled, a round-3 card (9) is refused,
        // while a round-2 card adds one prepare slot and its playable slot, reaching 8.
        if (FightList.Count + CardList.cards[id].round  <= 8)
        {
            // Adds r-1 prepare slots ahead of the playable one, so the effect lands only after the
            // preparation ticks; round 1 or less adds none.
            for (int i = CardList.cards[id].round; i > 1; i--)
            {
                // Player slots are parented to FightPool for display; enemy slots are created at
                // the scene root.
                GameObject newPrepareCard = Instantiate(PrepareCard, FightPool);
                newPrepareCard.GetComponent<CardDisplay>().card = CardList.cards[id];
                FightList.Add(newPrepareCard);
            }
            GameObject newCard = Instantiate(FightCard, FightPool);
            newCard.GetComponent<CardDisplay>().card = CardList.cards[id];
            FightList.Add(newCard);
        }
        
    }
    public void ClearCard()//重置卡牌
    {
        // Destroys every queued slot and empties FightList so the player can refill the eight
        // slots.
        while (FightList.Count > 0)
        {
            Destroy(FightList[0]);
            FightList.RemoveAt(0);

        }
    }
    /// <summary>
    /// Resolves one playable player card against the enemy: an optional "aa" damage rule, an
    /// interrupt, defense-absorbed damage, then healing, defense and posion gains, and an effect
    /// flying from the player's health text to the enemy's.
    /// </summary>
    public void UseCard(GameObject card)//玩家使用卡牌
    {
        int treat = card.GetComponent<CardDisplay>().card.treat;
        int damage = card.GetComponent<CardDisplay>().card.damage;
        int defense = EnemyData.defense;

        // A superEffect of "aa" replaces the card's damage with three per enemy posion and
        // consumes that posion, so 4 posion deals 12 before defense.
        if (card.GetComponent<CardDisplay>().card.superEffect == "aa")
        {
            damage = EnemyData.posion * 3;
            EnemyData.posion = 0;
        }
        // EnemyData.isInterrupt is set when an enemy prepare slot resolved. The loop overwrites
        // the enemy's leading prepare slots with InterruptCard; isPrepare flags stay, so those
        // slots still resolve as preparing and only the card data changes.
        if (card.GetComponent<CardDisplay>().card.interrupt == true && EnemyData.isInterrupt == true)
        {
            int i = 0;
            for (; i < EnemyFightList.Count; i++)
            {
                if (EnemyFightList[i].GetComponent<CardDisplay>().isPrepare == false)
                    break;
                EnemyFightList[i].GetComponent<CardDisplay>().card = InterruptCard;
            }
            // After the loop, i points at the first non-prepare slot, the playable end of the
            // interrupted card, which then plays InterruptCard's values.
            EnemyFightList[i].GetComponent<CardDisplay>().card = InterruptCard;
            EnemyData.isInterrupt = false;
        }
        // Defense absorbs first: defense 5 and damage 3 leaves defense 2, while damage 8 clears it
        // and removes 3 health. Equal values take the else branch and remove 0 health.
        if (damage < defense)
        {
            EnemyData.defense = EnemyData.defense - damage;
        }
        else if (damage >= defense)
        {
            damage = damage - defense;
            EnemyData.defense = 0;
            EnemyData.currentHealth -= damage;
        }
        // Gains come after the hit, so posion added here stacks on top of an "aa" reset above.
        PlayerData.currentHealth += treat;
        PlayerData.defense += card.GetComponent<CardDisplay>().card.defense;
        EnemyData.posion += card.GetComponent<CardDisplay>().card.posion;

        // Cleared on every played card, so the window opened by an enemy prepare slot closes at
        // the player's next played card, whether or not it interrupted.
        EnemyData.isInterrupt = false;
        //对方UI
        GameObject attackObject = Instantiate(testObject, PlayerHealthText.transform);
        attackObject.transform.DOMove(EnemyHealthText.transform.position, 1.0f);
        // Destroyed at 1.1 s so the 1 s move finishes first.
        Destroy(attackObject, 1.1f);
    }
    /// <summary>
    /// Mirror of UseCard with the roles swapped: it hits PlayerData, interrupts FightList, buffs
    /// EnemyData, and the effect flies from the enemy's health text to the player's.
    /// </summary>
    public void EnemyUseCard(GameObject card)//敌方使用卡牌
    {
        int treat = card.GetComponent<CardDisplay>().card.treat;
        int damage = card.GetComponent<CardDisplay>().card.damage;
        int defense = PlayerData.defense;

        if (card.GetComponent<CardDisplay>().card.superEffect == "aa")
        {
            damage = PlayerData.posion * 3;
            PlayerData.posion = 0;
        }
        if (card.GetComponent<CardDisplay>().card.interrupt == true && PlayerData.isInterrupt == true)
        {
            int i = 0;
            for (; i < FightList.Count; i++)
            {
                if (FightList[i].GetComponent<CardDisplay>().isPrepare == false)
                    break;
                FightList[i].GetComponent<CardDisplay>().card = InterruptCard;
            }
            FightList[i].GetComponent<CardDisplay>().card = InterruptCard;
            PlayerData.isInterrupt = false;
        }
        if (damage < defense)
        {
            PlayerData.defense = PlayerData.defense - damage;
        }
        else if (damage >= defense)
        {
            damage = damage - defense;
            PlayerData.defense = 0;
            PlayerData.currentHealth -= damage;
        }
        PlayerData.posion += card.GetComponent<CardDisplay>().card.posion;
        EnemyData.defense += card.GetComponent<CardDisplay>().card.defense;
        EnemyData.currentHealth += treat;

        PlayerData.isInterrupt = false;
        //玩家UI
        GameObject attackObject = Instantiate(testObject, EnemyHealthText.transform);
        attackObject.transform.DOMove(PlayerHealthText.transform.position, 1.0f);
        Destroy(attackObject, 1.1f);
    }
    /// <summary>
    /// Copies every displayed stat to its text; Fight and Fighting call it after changing
    /// PlayerData, EnemyData or round1.
    /// </summary>
    public void UpdateUI()//UI更新
    {
        PlayerPosionText.text = PlayerData.posion.ToString();
        EnemyPosionText.text = EnemyData.posion.ToString();
        PlayerHealthText.text = PlayerData.currentHealth.ToString();
        EnemyHealthText.text = EnemyData.currentHealth.ToString();
        PlayerDefenseText.text = PlayerData.defense.ToString();
        EnemyDefenseText.text = EnemyData.defense.ToString();
        RoundMessage.text = round1.ToString();
    }
    /// <summary>
    /// Fills EnemyFightList to eight slots from random EnemyCardList cards, in the same layout as
    /// CreateCard. A card that would overflow is rerolled: at 6 slots a round-3 card is skipped. A
    /// round-1 card fits whenever fewer than 8 slots are filled, so having one in the list lets the
    /// loop finish.
    /// </summary>
    public void EnemyCreateList()//随机生成
    {
        while(EnemyFightList.Count < 8)
        {
            int num = Random.Range(0, EnemyCardList.cards.Count);
            if(EnemyFightList.Count + EnemyCardList.cards[num].round <= 8)
            {
                for(int i = EnemyCardList.cards[num].round; i > 1; i--)
                {
                    GameObject newPrepareCard = Instantiate(PrepareCard);
                    newPrepareCard.GetComponent<CardDisplay>().card = EnemyCardList.cards[num];
                    EnemyFightList.Add(newPrepareCard);
                }
                GameObject newCard = Instantiate(FightCard);
                newCard.GetComponent<CardDisplay>().card = EnemyCardList.cards[num];
                EnemyFightList.Add(newCard);
            }
        }
      
    }
    /// <summary>
    /// Builds the enemy queue in fixed ECList order, taking the prepare or normal prefab from the
    /// EFList slot at the same index, and appends to whatever EnemyFightList already holds.
    /// </summary>
    public void CreatEnemyList()//生成对方卡组
    {
        for (int i = 0; i < ECList.cards.Count; i++)
        {
            if (EFList[i].GetComponent<CardDisplay>().isPrepare == true)
            {
                GameObject newPrepareCard = Instantiate(PrepareCard);
                newPrepareCard.GetComponent<CardDisplay>().card = ECList.cards[i];
                EnemyFightList.Add(newPrepareCard);
            }
            else
            {
                GameObject newCard = Instantiate(FightCard);
                newCard.GetComponent<CardDisplay>().card = ECList.cards[i];
                EnemyFightList.Add(newCard);
            }
        }
    }
    /// <summary>
    /// Toggles the panel on each call and retypes the line over 1 s, even when the toggle hides it.
    /// </summary>
    public void Jeer()//支援声音
    {
        jeerPanl.SetActive(!jeerPanl.activeSelf);
        JeerText.DOText("", 0.0f);
        JeerText.DOText("你死到临头了",1.0f);
    }
    /// <summary>
    /// The same flying effect UseCard plays, from the player's health text to the enemy's.
    /// </summary>
    public void AttackAnim()//攻击动画
    {
        GameObject attackObject = Instantiate(testObject, PlayerHealthText.transform);
        attackObject.transform.DOMove(EnemyHealthText.transform.position, 1.0f);
        Destroy(attackObject, 1.1f);
    }

}
