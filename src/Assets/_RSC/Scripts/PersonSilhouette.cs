/*
 * Animates one person's silhouette through three clips: entering, being sent off, and leaving.
 * Flags track which one is running. Enter, FuckOff and Exit set a flag, store the PersonView to
 * notify, and start the clip. Animation events then call the matching On... method, which clears
 * the flag and notifies the parent. KillCallbacks clears the stored parent, so later events still
 * reset the flags but notify nobody.
 */
using UnityEngine;
using UnityEngine.UI;

public class PersonSilhouette : MonoBehaviour
{
	public Image icon;
	public bool entering { get; protected set; }
	public bool fuckingOff { get; protected set; }
	public bool leaving { get; protected set; }
	public bool IsAnimating {
		get{
			return entering || fuckingOff || leaving;
		}

		// Writes are ignored, because the value is always derived from the three flags.
		private set{
			return;
		}
	}
	PersonView parentForCB;

	void Awake ()
	{
		parentForCB = null;
		entering = false;
		fuckingOff = false;
		leaving = false;
	}

	public void KillCallbacks ()
	{
		parentForCB = null;
	}

	public void Enter (PersonView parentForCB)
	{
		// A busy silhouette only triggers a warning. The new clip still starts and overrides the
		// current one.
		if (entering || fuckingOff || leaving) {
			Debug.LogWarning ("[PersonSilhouette] Person already doing something...");
		}
		this.parentForCB = parentForCB;
		entering = true;
		GetComponent<Animator> ().Play ("person_entering");
	}

	public void JumpToEndOfEnter ()
	{
		entering = false;
		// Jumping the clip to its end while entering is already false makes the end-of-clip event
		// skip the parent's OnPersonEntered.
		GetComponent<Animator> ().Play ("person_entering", 0, 1f);
	}

	// On animation event
	public void OnPersonEntered ()
	{
		if (entering) {
			if (parentForCB != null) {
				parentForCB.OnPersonEntered ();
			}
			entering = false;
		}
	}

	public void FuckOff (PersonView parentForCB)
	{
		fuckingOff = true;
		this.parentForCB = parentForCB;
		Animator anim = GetComponent<Animator> ();
		float normTime = anim.GetCurrentAnimatorStateInfo (0).normalizedTime;
		// Interrupting an entry starts the send-off clip at 1 minus the entry progress. For
		// example, 30% into entering starts at 0.7. When the person is not entering, normTime is
		// forced to 1, so the clip starts from 0.
		if (entering) {
			entering = false;
		} else {
			normTime = 1f;
		}
		anim.Play ("person_fucking_off", -1, 1f - normTime);
	}

	// On animation event
	public void OnPersonFuckedOff ()
	{
		if (fuckingOff) {
			// Destroy is deferred to the end of the frame, so the flag reset and the parent's
			// OnPersonLeft(true) below still run.
			Destroy (gameObject);
			fuckingOff = false;
			if (parentForCB != null) {
				parentForCB.OnPersonLeft (true);
			}
		}
	}

	public void Exit (PersonView parentForCB)
	{
		if (entering || fuckingOff || leaving) {
			Debug.LogWarning ("[PersonSilhouette] Person already doing something...");
		}
		this.parentForCB = parentForCB;
		leaving = true;
		GetComponent<Animator> ().Play ("person_leaving");
	}

	// On animation event
	public void OnPersonLeft ()
	{
		// A normal exit reports false, so the parent can tell it apart from being sent off. The
		// silhouette is not destroyed here.
		if (parentForCB != null) {
			parentForCB.OnPersonLeft (false);
		}
		leaving = false;
	}
}
