/*
 * Drives the two answer labels and their highlights. Initialize hides both labels. BindAnswers
 * sets both texts but shows only the non-empty ones, so a null or empty answer stays hidden.
 * Colors and highlights are set per side, independently of the texts.
 */
using UnityEngine;
using UnityEngine.UI;

// The priest's two answers under the card: left punishes, right forgives.
public class PriestAnswersView : MonoBehaviour
{
	public Text left;
	public Text right;
	public GameObject leftHighlight;
	public GameObject rightHighlight;

	public void Initialize()
	{
		left.gameObject.SetActive(false);
		right.gameObject.SetActive(false);
	}

	public void BindAnswers(string leftText, string rightText)
	{
		left.text = leftText;
		right.text = rightText;
		left.gameObject.SetActive(!string.IsNullOrEmpty(leftText));
		right.gameObject.SetActive(!string.IsNullOrEmpty(rightText));
	}

	public void SetAnswerColor(Color leftColor, Color rightColor)
	{
		left.color = leftColor;
		right.color = rightColor;
	}

	public void SetLeft(bool highlighted)
	{
		leftHighlight.SetActive(highlighted);
	}

	public void SetRight(bool highlighted)
	{
		rightHighlight.SetActive(highlighted);
	}
}
