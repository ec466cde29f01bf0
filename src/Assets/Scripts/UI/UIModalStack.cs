/*
 * Tracks open modal windows in a static list that IModalWindow fills in Awake and empties in
 * OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using SOLDANO;

public static class UIModalStack
{
    static List<IModalWindow> windows = new List<IModalWindow>();

    public static void Push(IModalWindow window)
    {
        windows.Add(window);
    }

    public static void Remove(IModalWindow window)
    {
        windows.Remove(window);
    }

    // Finishes once every open modal window has been destroyed.
    public static IEnumerator WaitUntilCleared()
    {
        for (; ; )
        {
            // Destroyed windows still in the list compare equal to null in Unity and are dropped
            // before counting.
            windows.RemoveAll(x => x == null);
            if (windows.Count == 0)
                yield break;
            yield return null;
        }
    }
}
