/*
 * On a pointer press, queues this object's card through Manager.CreateCard and plays the click
 * sound, whether or not the card fits.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickCard : MonoBehaviour,IPointerDownHandler
{
    private Manager manager;
    void Start()
    {
        manager = GameObject.Find("Manager").GetComponent<Manager>();
    }

    void Update()
    {
        
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        // Used as an index into Manager.CardList, so id must equal the card's position in that
        // list.
        int id = GetComponent<CardDisplay>().card.id;
        manager.CreateCard(id);
        manager.ClickAudioSource.Play();
    }
}
