/*
 * Deals the draw pool: RangeCard picks card 0 plus four distinct random indexes from cardList and
 * spawns one display object per index under CardPool. Manager clears both lists and calls
 * RangeCard again after each fight.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreateCard : MonoBehaviour
{
    public CardList cardList;//卡牌列表
    public GameObject NewCard;//卡牌
    public Transform CardPool;//抽牌的地方
    public List<int> rangeCard = new List<int>();//随机数字列表
    public List<GameObject> Cards = new List<GameObject>();//生成卡牌列表

    void Start()
    {
        RangeCard();
    }
    public void RangeCard()
    {
        int range = 0;//设置初始值
        rangeCard.Add(0);
        while (range < 4)//当range小于4时执行随机，防止随机到相同数字
        {
            // Range's int overload excludes its upper bound, giving indexes 1 to Count-1, so
            // cardList needs at least five cards for the loop to find four distinct ones.
            int number = Random.Range(1, cardList.cards.Count);//产生随机数
            for (int i = 0; i < rangeCard.Count; i++)//在已产生的随机数列表中比较
            {
                // Example: with rangeCard [0,3] and number 5, i=1 is the last index, so 5 is
                // added; the next pass at i=2 meets the new 5 and breaks.
                if (number == rangeCard[i])//如果重复，X退出执行下一个随机
                    break;
                if (i == rangeCard.Count - 1)//不重复则执行添加数字
                {
                    rangeCard.Add(number);
                    range++;//进入下一个判断
                }
            }
        }
        for (int i = 0; i < rangeCard.Count; i++)//将卡牌添加到抽牌池
        {
            GameObject currentCard = Instantiate(NewCard, CardPool);
            // Assigned before the new object's Start runs, so CardDisplay shows this card.
            currentCard.GetComponent<CardDisplay>().card = cardList.cards[rangeCard[i]];
            Cards.Add(currentCard);
        }
    }
    void Update()
    {
        
    }
}
