using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIEffect demo.
/// </summary>
namespace Coffee.UIExtensions
{
	public class UIEffect_Demo : MonoBehaviour
	{
		[SerializeField]
		RectMask2D mask;


		//################################
		// Public Members.
		//################################
		/// <summary>
		/// Set the time scale.
		/// </summary>
		public void SetTimeScale (float scale)
		{
			// Global: it scales time for the whole game, and 0 stops time-based updates.
			Time.timeScale = scale;
		}

		/// <summary>
		/// Open PopupRoot.
		/// </summary>
		public void Open (Animator anim)
		{
			// Passing true finds the image even while the popup is inactive, so the capture
			// happens before it is shown.
			anim.GetComponentInChildren<UIEffectCapturedImage> (true).Capture ();
            anim.gameObject.SetActive (true);
			anim.SetTrigger ("Open");
		}

		/// <summary>
		/// Close PopupRoot.
		/// </summary>
		public void Close (Animator anim)
		{
			anim.SetTrigger ("Close");
		}

		/// <summary>
		/// Capture screen.
		/// </summary>
		public void Capture (Animator anim)
		{
			// Without true, only an active captured image is found.
			anim.GetComponentInChildren<UIEffectCapturedImage> ().Capture ();
			anim.SetTrigger ("Capture");
		}

		/// <summary>
		/// Sets the canvas overlay.
		/// </summary>
		public void SetCanvasOverlay (bool isOverlay)
		{
			// Needs a Canvas on this same object.
			GetComponent<Canvas> ().renderMode = isOverlay ? RenderMode.ScreenSpaceOverlay : RenderMode.ScreenSpaceCamera;
		}


		//################################
		// Private Members.
		//################################
		void Start ()
		{
			if (mask) {
				mask.enabled = true;
			}
		}
	}
}
