/*
 * Animates the silhouettes of people entering and leaving the confessionary: prevPerson is the
 * visible one and nextPerson is the one coming in. Next clones the current silhouette after it
 * exits and sends the clone in; OnPersonLeft then destroys the old silhouette and promotes the new
 * one. End and Reset stop any hand-over and leave a fresh, hidden clone parked off-screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class PersonView : MonoBehaviour
{
    public PersonSilhouette prevPerson;
    public PersonSilhouette nextPerson;
    public Confessionary confessionary;

    private Coroutine forwarding;
    
    private void Awake()
    {
        prevPerson.gameObject.SetActive(false);
    }
    
    public void Begin()
    {
        prevPerson.gameObject.SetActive(true);
        prevPerson.Enter(this);
        SetIcon(prevPerson);
    }

    public void Next()
    {
        // The stored handle lets End stop a hand-over that is still running.
        forwarding = StartCoroutine(_next());
    }
    
    IEnumerator _next()
    {
        yield return AnimationWaiter.Run();
        
        prevPerson.Exit(this);
        yield return new WaitForSeconds(1.0f);
      
        // The new silhouette is cloned from the outgoing one, so the outgoing object serves as the
        // template and the clone shares its parent.
        nextPerson = GameObject.Instantiate(prevPerson, prevPerson.transform.parent);
        nextPerson.name = "Person";
        nextPerson.Enter(this);
        
        SetIcon(nextPerson);
        
        forwarding = null;
    }
    
    public void OnPersonEntered()
    {
        confessionary.OnPersonEntered();
    }
    
    public void OnPersonLeft(bool fuckedOff)
    {
        // When the flag is false, the outgoing silhouette is destroyed and the incoming one
        // becomes prevPerson; otherwise both references stay as they are.
        if (!fuckedOff)
        {
            GameObject.Destroy(prevPerson.gameObject);
            prevPerson = nextPerson;
            nextPerson = null;
        }
        confessionary.OnPersonLeft();
    }

    public void End(UnityAction callback)
    {
        if (forwarding != null)
        {
            StopCoroutine(forwarding);
            forwarding = null;
        }
        
        if(nextPerson != null)
        {
            if (nextPerson.entering)
                nextPerson.FuckOff(this);
            else if (nextPerson.leaving)
                nextPerson.KillCallbacks();
        }
        
        if (prevPerson.entering)
            prevPerson.FuckOff(this);
        else if (prevPerson.leaving)
            prevPerson.KillCallbacks();
        else
            prevPerson.FuckOff(this);
            
        // clean 
        prevPerson = GameObject.Instantiate(prevPerson, prevPerson.transform.parent);
        prevPerson.name = "Person";
        prevPerson.gameObject.SetActive(false);
        // The clone is parked at (1000, 1000) and kept inactive until Begin or OnSkinChanged shows
        // it.
        prevPerson.transform.localPosition = new Vector2(1000, 1000);
        StartCoroutine(delayedCallback(callback));
    }    

    private void SetIcon(PersonSilhouette person)
    {
        // The portrait comes from the person of the currently active situation handler.
        person.icon.sprite = confessionary.game.situationHandler.GetActive().GetPerson().GetPortrait();        
    }

    private IEnumerator delayedCallback(UnityAction callback)
    {
        yield return new WaitForSeconds(0.66f);
        callback?.Invoke();  // EndDayWithDeck, for example.
    }
    
    public void OnSkinChanged()
    {
        prevPerson.gameObject.SetActive(true);
        prevPerson.icon.sprite = confessionary.current.GetPortrait();
        prevPerson.JumpToEndOfEnter();
    }    

	public void Reset ()
	{        
        // Stops every coroutine on this view, including a delayed callback still pending from End,
        // before swapping prevPerson for a hidden clone.
        StopAllCoroutines();
        var savePrevPerson = prevPerson;
        prevPerson = GameObject.Instantiate(prevPerson, prevPerson.transform.parent);
        prevPerson.name = "Person";
        prevPerson.gameObject.SetActive(false);
        if (savePrevPerson != null)
            GameObject.Destroy(savePrevPerson.gameObject);

        if (nextPerson != null)
            GameObject.Destroy(nextPerson.gameObject);

        prevPerson.transform.localPosition = new Vector2(1000, 1000);
    }
}
