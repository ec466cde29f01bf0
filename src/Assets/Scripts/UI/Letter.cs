/*
 * A simple letter popup: Spawn instantiates the prefab under a parent and sets the header, body
 * and signature texts, Awake starts the Show animation, and OnClose destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Letter : MonoBehaviour
{
    public Animator animator;
    public Text header;
    public Text content;
    public Text signature;

    public Button onExit;

    public static Letter Spawn(RectTransform parent, string header, string content, string signature)
    {
        GameObject prefab = Game.Get().uiPrefabs.LetterPrefab;
        GameObject newObj = Instantiate(prefab, parent);
        Letter letter = newObj.GetComponent<Letter>();

        letter.header.text = header;
        letter.content.text = content;
        letter.signature.text = signature;

        return letter;
    }

    /// <summary>
    /// Awake runs inside Instantiate, so Show starts before Spawn fills in the texts.
    /// </summary>
    void Awake()
    {
        animator.Play("Show");
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
