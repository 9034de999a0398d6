/*
 * Asset wrapping an ordered list of Card assets, read by index.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewList", menuName = "CardList")]
public class CardList : ScriptableObject
{
    public List<Card> cards = new List<Card>();
}
