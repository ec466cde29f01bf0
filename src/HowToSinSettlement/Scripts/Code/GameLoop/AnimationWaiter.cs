/*
 * Yields once per frame while IsAnimating holds: a card in its Hiding state, or the previous or
 * next person in the person viewport still entering. It ends at once when there is no game or
 * confessionary, and a missing card, skin or viewport counts as not animating.
 */
using System.Collections;

public static class AnimationWaiter
{
    // Waits while the confession card is flying away or a person is still walking in.
    public static IEnumerator Run()
    {
        Game game = Game.Get();
        Confessionary confessionary = game != null ? game.confessionary : null;
        if (confessionary == null)
            yield break;

        while (IsAnimating(confessionary))
            yield return null;
    }

    static bool IsAnimating(Confessionary confessionary)
    {
        if (confessionary == null)
            return false;

        if (confessionary.card != null && confessionary.card.state == ConfessionCard.State.Hiding)
            return true;

        if (confessionary.skin == null || confessionary.skin.personViewport == null)
            return false;

        PersonView view = confessionary.skin.personViewport;
        return (view.prevPerson != null && view.prevPerson.entering)
            || (view.nextPerson != null && view.nextPerson.entering);
    }
}
