using UnityEngine;
using UnityEngine.UI;

// The test scene's card: who speaks, the line and the two answers.
public class TestCardView : MonoBehaviour
{
    public Text personName;
    public Text line;
    public Text left;
    public Text right;

    public void SetPerson(IPerson person)
    {
        personName.text = person.GetFullName();
    }

    /// <summary>
    /// Person and node must be non-null; every text comes from them.
    /// </summary>
    public void Populate(IPerson person, ContentNodes.CardNode node)
    {
        SetPerson(person);
        line.text = node.GetLine();
        left.text = node.GetLeft();
        right.text = node.GetRight();
    }
}
