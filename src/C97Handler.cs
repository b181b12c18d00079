/*
 * Listens for cinematic events and book closings while this object exists and unsubscribes in
 * OnDestroy. A closed book only logs its id, and cinematic events do nothing.
 */
using UnityEngine;

public class C97Handler : MonoBehaviour
{

    void Start ()
    {
        CinematicMaster3000.instance.CinematicEvent += CinematicEvent;
        UI_Book.instance.OnClose += OnCloseBook;
    }

    void OnDestroy()
    {
        CinematicMaster3000.instance.CinematicEvent -= CinematicEvent;
        UI_Book.instance.OnClose -= OnCloseBook;
    }

    private void OnCloseBook(object[] vars)
    {
        int bookId = (int)vars[0];
        Debug.Log("closing book "+bookId);
    }

    void CinematicEvent(int cinematicId, int eventId)
    {

    }
}
