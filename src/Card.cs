/*
 * Asset holding one card's stats: Manager uses round as the slot count, priority for turn order,
 * and the remaining fields as combat effects.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCard", menuName = "Card")]
public class Card : ScriptableObject
{
    public int id;
    public int round;
    public int priority;
    public string cardName;
    public string effect;
    public int damage;
    public int posion;
    public int defense;
    public bool interrupt;
    public int treat;
    public string superEffect;
}
