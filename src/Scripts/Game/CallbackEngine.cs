/*
 * Runs the scripted waits behind callback cards. DoCall picks a coroutine by the node's callbackID
 * and starts it on game. Each coroutine shows a tutorial pointer and polls every frame until the
 * player opens the right screen and finishes a tutorial step. It then pauses briefly and calls
 * CallbackFulfilled so the node's graph goes on.
 */
using ContentNodes;
using System.Collections;
using UnityEngine;

namespace GARROTIX
{
    public class CallbackEngine
    {
        Game game;

        public CallbackEngine(Game game)
        {
            this.game = game;
        }

        /// <summary>
        /// Returns true when the id is known and a wait has started. Any other id, null included,
        /// returns false, and nothing here will call CallbackFulfilled for that node.
        /// </summary>
        public bool DoCall(CallbackCardNode node)
        {
            switch (node.callbackID)
            {
                case "balanceTutorial":
                    {
                        game.StartCoroutine(WaitBalanceTutorial(node, 1));
                        return true;
                    }
                case "balanceTutorial2":
                    {
                        game.StartCoroutine(WaitBalanceTutorial(node, 2));
                        return true;
                    }
                case "clockTutorial":
                    {
                        game.StartCoroutine(WaitTimeTutorial(node));
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Step 1 waits for the category help panel to exist, then for TapOnCategory, which
        /// SinCategoryHelp.OnContinue completes. Step 2 waits for ChangeCategoryView. Any other
        /// step skips both branches and fulfils at once. IsPlayed returns true while tutorials are
        /// disabled by cheat, so the tutorial waits then end on their first check.
        /// </summary>
        IEnumerator WaitBalanceTutorial(CallbackCardNode node, int step)
        {
            Tutorials tuts = game.tutorials;

            if (step == 1)
            {
                TutorialPointers tp = TutorialPointers.Spawn(game, TutorialPointers.PType.ThumbClick);
                while (SinCategoryHelp.Instance == null)
                {
                    yield return null;
                }
                tp.Destroy();

                while (!tuts.IsPlayed(GARROTIX.Tutorials.Step.TapOnCategory))
                {
                    yield return null;
                }
                yield return new WaitForSeconds(0.5f);
            }
            else if (step == 2)
            {
                TutorialPointers tp = TutorialPointers.Spawn(game, TutorialPointers.PType.BalanceSwap);
                while (!tuts.IsPlayed(GARROTIX.Tutorials.Step.ChangeCategoryView))
                {
                    yield return null;
                }
                tp.Destroy();
                yield return new WaitForSeconds(1.0f);
            }

            node.CallbackFulfilled();
        }

        /// <summary>
        /// PauseScreen's Awake sets Instance, which ends the first wait, and its OnResume completes
        /// InGameMenuTutorial, which ends the second.
        /// </summary>
        IEnumerator WaitTimeTutorial(CallbackCardNode node)
        {
            Tutorials tuts = game.tutorials;

            TutorialPointers tp = TutorialPointers.Spawn(game, TutorialPointers.PType.ClockClick);
            while (PauseScreen.Instance == null)
            {
                yield return null;
            }
            tp.Destroy();

            while (!tuts.IsPlayed(GARROTIX.Tutorials.Step.InGameMenuTutorial))
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.5f);
            node.CallbackFulfilled();
        }
    }
}
