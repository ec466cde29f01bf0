/*
 * Debug list that shows a BucketSnapshot as rows of type, id and weight. EntryPrefab, a child of
 * parent, is reused as the first row and cloned for the others.
 */
using UnityEngine;
using UnityEngine.UI;
using GARROTIX;

public class SituationWatcherBucketView : MonoBehaviour
{
    public GameObject EntryPrefab;
    public RectTransform parent;

    public void Show(BucketSnapshot snapshot)
    {
        // Removes rows left by an earlier Show. Destroy takes effect at the end of the frame, so
        // the children stay in place while this loop runs.
        foreach (Transform go in parent)
        {
            if (go.gameObject != EntryPrefab)
            {
                Destroy(go.gameObject);
            }
        }

        // An empty snapshot hides the template and leaves the view's own active state unchanged.
        if (snapshot.types.Length == 0)
        {
            EntryPrefab.SetActive(false);
            return;
        }
        EntryPrefab.SetActive(true);

        for (int i = 0; i < snapshot.types.Length; i++)
        {
            GameObject go = EntryPrefab;
            if (i > 0)
            {
                go = Instantiate<GameObject>(EntryPrefab, parent);
            }
            // Each row needs child objects named Type, ID and Weight, each with a Text component.
            Text typeLabel = go.transform.Find("Type").GetComponent<Text>();
            Text idLabel = go.transform.Find("ID").GetComponent<Text>();
            Text weightLabel = go.transform.Find("Weight").GetComponent<Text>();

            typeLabel.text = snapshot.types[i].ToString();
            idLabel.text = snapshot.ids[i];
            weightLabel.text = snapshot.weights[i].ToString();
        }
        gameObject.SetActive(true);
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }
}
