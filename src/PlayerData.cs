/*
 * One side's stats as an asset; Manager resets them and changes health, defense, posion and
 * isInterrupt during battle.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewData", menuName = "PlayerData")]
public class PlayerData : ScriptableObject
{
    public int coins;
    public int maxHealth;
    public int currentHealth;
    public int speed;
    public int attack;
    public int defense;
    public int posion;
    public bool isInterrupt;
}
