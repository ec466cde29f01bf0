/*
 * Holds static debug switches and a per-frame keyboard handler that changes game state directly.
 * Initialize must run before Update, since Update reads the game stored there; it also shows or
 * hides the iPhoneX object according to its flag. EndSeason serves the R key and is public for
 * other callers.
 */
using System;
using UnityEngine;

namespace GARROTIX
{
    public static class Cheats
    {
        public static bool ignoreOutcomeDeltas = false;
        public static bool iPhoneX = false;
        public static bool allowSinReporting = false;
        public static bool cheatMenu = false;
        public static bool costlySanityChecks = false;

        public static bool disableTutorials = false;
        public static bool disableTracking = false;

        private static Game game;

        public static void Initialize(Game game)
        {
            Cheats.game = game;

            if (iPhoneX)
            {
                game.iPhoneXCheat.SetActive(true);
            }
            else
            {
                game.iPhoneXCheat.SetActive(false);
            }
        }

        public static void Update()
        {
            // At most one key of this chain is handled per frame, checked in the order written; X
            // below is checked separately.
            if (Input.GetKeyDown(KeyCode.E))
            {
                game.time.JumpToEndOfWork();
            }
            else if (Input.GetKeyDown(KeyCode.R))
            {
                EndSeason(game);
            }
            else if (Input.GetKeyDown(KeyCode.L))
            {
                // Queues a popup interrupt with id "#ERROR" to fire at the end of the current
                // situation.
                var ie = new GameEventInterrupt();
                ie.type = ScriptNodes.GameEventNode.Type.Popup;
                ie.id = "#ERROR";
                game.loop.interrupts.Schedule(ie, LoopInterrupts.Point.SituationEnd, null);
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                game.loop.EndGame("Suicide");
            }
            else if (Input.GetKeyDown(KeyCode.I))
            {
                ignoreOutcomeDeltas = !ignoreOutcomeDeltas;
            }
            else if (Input.GetKeyDown(KeyCode.Quote))
            {
                // Raises each category by 10 in turn and checks for an available ending after each
                // one. The first ending reason found ends the game and stops the loop, leaving
                // later categories unchanged.
                foreach (var cat in game.sins.categories)
                {
                    cat.Delta(10);
                    DeadlySinCategory catEx = null;
                    string reason = game.sins.EndGameAvailable(ref catEx);
                    if (reason != null)
                    {
                        game.loop.EndGame(reason, catEx);
                        break;
                    }
                }
            }
            else if (Input.GetKeyDown(KeyCode.Slash))
            {
                // Same as above but lowers each category by 10.
                foreach (var cat in game.sins.categories)
                {
                    cat.Delta(-10);
                    DeadlySinCategory catEx = null;
                    string reason = game.sins.EndGameAvailable(ref catEx);
                    if (reason != null)
                    {
                        game.loop.EndGame(reason, catEx);
                        break;
                    }
                }
            }
            else if (Input.GetKeyDown(KeyCode.KeypadPlus))
            {
                // Adds or removes 10 through a labelled purse transaction.
                game.purse.AddTransaction("Cheater", +10, "Cheats");
            }
            else if (Input.GetKeyDown(KeyCode.KeypadMinus))
            {
                game.purse.AddTransaction("Cheater Tax", -10, "Cheats");
            }
            else if (Input.GetKeyDown(KeyCode.P))
            {
                // Refills the situation buffer and then saves, so the saved file holds a full
                // buffer.
                game.situations.situationBuffer.Replenish();
                SaveManager.Save(Game.Get());
            }

            if (Input.GetKeyDown(KeyCode.X))
            {
                // Sets up a challenge to keep the Boast category below 70 over 2 seasons, whatever
                // other key was pressed this frame.
                var ch = new CategoryCapChallenge(game);
                ch.Setup(
                    DeadlySin.Boast, CategoryCapChallenge.StepUnit.Season, 2,
                    CategoryCapChallenge.Requirement.KeepBelow, 70, null);
            }
        }

        public static void EndSeason(Game game)
        {
            // Clears the buffer and completes the confession pool before choosing how the season
            // ends.
            game.situations.situationBuffer.Reset();
            game.decks.confessions.CompleteCurrentPool();
            var current = game.situationHandler.GetActive();
            switch (current.type)
            {
                // For random and character situations, the current person's occurrence is
                // overridden for this season instead of calling OnSeasonWillEnd; every other type,
                // including unlisted ones, ends the season through time.
                case ISituation.Type.Random:
                case ISituation.Type.Character:
                    var person = current.GetPerson();
                    game.decks.confessions.OverrideOccurence(person, game.time.season);
                    break;
                case ISituation.Type.Story:
                case ISituation.Type.Scripted:
                case ISituation.Type.Deed:
                case ISituation.Type.Challenge:
                default:
                    game.time.OnSeasonWillEnd();
                    break;
            }
        }
    }
}
