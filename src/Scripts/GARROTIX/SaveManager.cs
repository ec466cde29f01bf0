/*
 * Writes the whole game as one JSON object to a save file and reads it back in a coroutine. Save
 * collects each subsystem's ToJSON under a fixed key. Load checks the file and its version, then
 * restores the same keys one per frame, each wrapped by DoSafeLoadStep. Any failing step backs the
 * file up as a broken copy, hard-resets the game, deletes the save and starts a fresh game,
 * reporting false to the caller; a full load reports true.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using System;
using UnityEngine.SceneManagement;
using System.Collections;
using ScriptNodes;
using Random = System.Random;
using UnityEngine.Events;

namespace GARROTIX
{
    public class SaveManager
    {
        private const string saveFile = "persistence.dat";
        private const string brokenFile = "broken.dat";
        /// <summary>
        /// When true, each save logs a warning.
        /// </summary>
        private static bool debug = false;

        public static void Save(Game game)
        {
            var root = new JSONClass();

            // Each key written here is read back by Load under the same name, so adding or
            // renaming a subsystem needs both sides changed together.
            root["version"] = game.version.build;
            root["buildNumber"].AsInt = game.version.bundleCode;

            root["bonuses"] = game.bonuses.ToJSON();
            root["sins"] = game.sins.ToJSON();
            root["characters"] = game.storyCharManager.ToJSON();
            root["challenges"] = game.challenges.ToJSON();

            root["decks"] = game.decks.ToJSON();
            root["settlement"] = game.settlement.ToJSON();
            root["time"] = game.time.ToJSON();
            root["purse"] = game.purse.ToJSON();
            root["family"] = game.family.ToJSON();

            root["situations"] = game.situations.ToJSON();

            root["loop"] = game.loop.ToJSON();
            root["missions"] = game.missions.ToJSON();
            root["endings"] = game.endings.ToJSON();

            root["skins"] = game.skins.ToJSON();
            root["sounds"] = game.sounds.ToJSON();
            root["seasonStats"] = game.seasonStats.ToJSON();
            root["tutorials"] = game.tutorials.ToJSON();

            string fPath = Application.persistentDataPath + "/" + saveFile;
            // Any existing file is deleted before the new one is written at the same path.
            if (File.Exists(fPath))
            {
                File.Delete(fPath);
            }
            root.SaveToFile(fPath);
            if (debug)
                Debug.LogWarning("[SaveManager] Game saved.");
        }

        /// <summary>
        /// Coroutine that must be started by a MonoBehaviour. Each exit path shown calls
        /// onLoadEnded once: false for a new or failed game, true after all steps load.
        /// </summary>
        public static System.Collections.IEnumerator Load(Game game, UnityAction<bool> onLoadEnded)
        {
            string fPath = Application.persistentDataPath + "/" + saveFile;
            if (!File.Exists(fPath))
            {
                // With no save file, a new game is created and reported as not loaded.
                OnFirstTime(game);
                onLoadEnded(false);
                yield break;
            }

            //if loading failed
            UnityAction onLoadFailed = () =>
            {
                BackupSave();
                HardReset(game);
                OnFirstTime(game);
                onLoadEnded(false);
            };

            JSONNode root = null;
            // Each step runs inside DoSafeLoadStep, and the coroutine stops at the first one
            // returning false.
            if (!DoSafeLoadStep(() =>
            {
                root = JSONNode.LoadFromFile(fPath);
            }, "file"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }

            //first deal with version changes
            if (!VersionHandler.Check(root))
            {
                // On a failed version check the loading screen is disabled, a popup with the
                // localized upgrade error is spawned, and the coroutine waits frame by frame until
                // the popup reference is null before resetting.
                game.transform.Find("Loading").GetComponent<LoadingScreen>().enabled = false;

                string errorString = game.strings.GetString("save_upgrade_impossible");
                var ip = InfoPopup.Spawn(game.rt, errorString);
                while (ip != null)
                {
                    yield return null;
                }

                onLoadFailed();
                yield break;
            }

            //bonuses
            if (!DoSafeLoadStep(() =>
            {
                game.bonuses.FromJSON(root["bonuses"]);
            }, "bonuses"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            // Yields a frame after each step, spreading the load over several frames.
            yield return null;

            //sins
            if (!DoSafeLoadStep(() =>
            {
                game.sins.FromJSON(root["sins"]);
            }, "sins"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //charaters
            if (!DoSafeLoadStep(() =>
            {
                game.storyCharManager.FromJSON(root["characters"]);
            }, "characters"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //challenges
            if (!DoSafeLoadStep(() =>
            {
                game.challenges.FromJSON(root["challenges"]);
            }, "challenges"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //deck
            if (!DoSafeLoadStep(() =>
            {
                game.decks.FromJSON(root["decks"]);
            }, "decks"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //settlement
            if (!DoSafeLoadStep(() =>
            {
                game.settlement.FromJSON(root["settlement"]);
            }, "settlement"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //time
            if (!DoSafeLoadStep(() =>
            {
                game.time.FromJSON(root["time"]);
            }, "time"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //purse
            if (!DoSafeLoadStep(() =>
            {
                game.purse.FromJSON(root["purse"]);
            }, "purse"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //family
            if (!DoSafeLoadStep(() =>
            {
                game.family.FromJSON(root["family"]);
            }, "family"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //situations
            if (!DoSafeLoadStep(() =>
            {
                game.situations.FromJSON(root["situations"]);
            }, "situations"))
            {
                onLoadFailed();
                yield break;
            }
            yield return null;

            //loop
            if (!DoSafeLoadStep(() =>
            {
                game.loop.FromJSON(root["loop"]);
            }, "loop"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //missions
            game.missions.Initialize(game);
            // Missions are initialized with the game before their saved state is applied.
            if (!DoSafeLoadStep(() =>
            {
                game.missions.FromJSON(root["missions"]);
            }, "missions"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //endings
            if (!DoSafeLoadStep(() =>
            {
                game.endings.FromJSON(root["endings"]);
            }, "endings"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //skins
            if (!DoSafeLoadStep(() =>
            {
                game.skins.FromJSON(root["skins"]);
            }, "skins"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //sounds
            if (!DoSafeLoadStep(() =>
            {
                game.sounds.FromJSON(root["sounds"]);
            }, "sounds"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //season stats
            if (!DoSafeLoadStep(() =>
            {
                game.seasonStats.FromJSON(root["seasonStats"]);
            }, "seasonStats"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //tutorials
            if (!DoSafeLoadStep(() =>
            {
                game.tutorials.FromJSON(root["tutorials"]);
            }, "tutorials"))
            {
                //failed. break 
                onLoadFailed();
                yield break;
            }
            yield return null;

            //post load procedures
            game.time.PostGameLoad();


            // Reported only after every step and the time post-load hook; the half-second wait
            // comes after the callback.
            onLoadEnded(true);
            yield return new WaitForSeconds(0.5f); //used to show the loading screen a bit longer
        }

        /// <summary>
        /// Runs one load step and turns any exception into false after logging the step id, message
        /// and stack trace.
        /// </summary>
        private static bool DoSafeLoadStep(UnityAction step, string stepId)
        {
            try
            {
                step();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Could not load step: " + stepId);
                Debug.LogWarning(e.Message);
                Debug.LogWarning(e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Builds a new game, resets settlement, purse and family, runs the time first-run setup,
        /// and reports an initial parish upgrade to the tracker.
        /// </summary>
        private static void OnFirstTime(Game game)
        {
            game.Create();
            game.settlement.Reset();
            game.purse.Reset(true);
            game.family.Reset();
            game.time.OnFirstRun();

            game.tracker.SendParishUpgrade(game, "Initial");
        }

        /// <summary>
        /// Cancels all tweens, clears decks, time history, missions and tutorials, and deletes the
        /// save file if present.
        /// </summary>
        public static void HardReset(Game game)
        {
            LeanTween.cancelAll();
            game.decks.HardReset();
            game.time.history.Clear();
            game.missions.Reset();
            game.tutorials.HardReset();

            string fPath = Application.persistentDataPath + "/" + saveFile;
            if (File.Exists(fPath))
            {
                File.Delete(fPath);
            }
        }

        private static void BackupSave()
        {
            string fPath = Application.persistentDataPath + "/" + saveFile;
            string bpPath = Application.persistentDataPath + "/" + brokenFile;

            if (File.Exists(fPath))
            {
                // Overwrites any earlier broken copy.
                File.Copy(fPath, bpPath, true);
            }
        }
    }
}
