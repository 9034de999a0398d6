/*
 * Shows one Card asset on a UI card; Start copies its name, round, priority and effect into the
 * texts, so card must be set before Start runs, and Manager reads card and isPrepare during
 * fights.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CardDisplay : MonoBehaviour
{
    public Text nameText;
    public Text roundText;
    public Text priorityText;
    public Text effectText;
    public Card card;
    public bool isPrepare;

    void Start()
    {
        nameText.text = card.cardName;
        roundText.text = card.round.ToString();
        priorityText.text = card.priority.ToString();
        effectText.text = card.effect;
    }
    void Update()
    {
    }
}
