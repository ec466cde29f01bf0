/*
 * Plays the game's sound effects and ambient loops through a fixed set of AudioSources, with a
 * muted flag that blocks every Play method. Each method chooses a clip and sends it through
 * StopAndPlay, so a new clip on the same source cuts off the one before. The coin source is shared
 * by coin, stake, improvement and potion sounds, and the confession source by card, decision and
 * sleep sounds. SetGame subscribes to game time events, and OnDestroy unsubscribes, so SetGame
 * must run before the object is destroyed.
 */
using UnityEngine;
using SimpleJSON;
namespace GARROTIX
{
    public class Sounds : MonoBehaviour
    {
        public bool muted { get; protected set; }

        #region Public Scene References
        public AudioSource mumbles;
        public AudioSource coin;
        public AudioSource bells;
        public AudioSource buttons;
        public AudioSource modalWindow;
        public AudioSource confession;
        public AudioSource environment;

        [Space(10)]
        public AudioClip onMaximize;
        public AudioClip onMinimize;

        [Space(10)]
        public AudioClip onCoinGained;
        public AudioClip onCoinSpent;

        [Space(10)]
        public AudioClip onCardShowing;
        public AudioClip onDecisionSelected;

        [Space(10)]
        public AudioClip onButtonTap;

        [Space(10)]
        public AudioClip onBellStartDay;
        public AudioClip onBellEndDay;
        public AudioClip onBellEndSeason;

        [Space(10)]
        public AudioClip mainMenuLoop;
        public AudioClip endOfDayLoop;
        public AudioClip tavernLoop;
        public AudioClip seasonSpring;
        public AudioClip seasonSummer;
        public AudioClip seasonAutumn;
        public AudioClip seasonWinter;

        [Space(10)]
        public AudioClip onGoToSleep;
        public AudioClip endDayTransition;
        public AudioClip burnOnStake;

        public AudioClip improvement;
        public AudioClip improvementDing;

        public AudioClip magicPotion;
        #endregion

        // Private Members
        private Game game = null;

        // Public Methods
        public void SetGame(Game game)
        {
            this.game = game;
            this.game.time.onGameEvent += OnGameEvent;
        }

        public void OnGameEvent(GameTime.Event gameEvent)
        {
            if (muted)
                return;

            // The start of work rings the start-of-day bell. Showing the end-of-work menu leaves
            // endOfDayLoop playing on the environment source.
            if (gameEvent == GameTime.Event.StartWork)
            {
                PlayBellToll(BellType.StartDay);
            }
            else if (gameEvent == GameTime.Event.OnWorkEndMenuShown)
            {
                PlayEnvironment(GameEnvironment.EndOfDay);
                StopAndPlay(environment, endOfDayLoop);
            }
        }

        public void PlayButtonTap()
        {
            if (muted)
                return;

            StopAndPlay(buttons, onButtonTap);
        }

        public void PlayCardShowing()
        {
            if (muted)
                return;

            StopAndPlay(confession, onCardShowing);
        }

        public void PlayEnterChoice()
        {
            if (muted)
                return;

            StopAndPlay(confession, onDecisionSelected);
        }

        public void PlayMumble(AudioClip mumble)
        {
            if (muted)
                return;

            if (mumble == null)
                return;

            StopAndPlay(mumbles, mumble);
        }

        public void PlayTransaction(bool spent)
        {
            if (muted)
                return;

            AudioClip toPlay = null;

            // only plays one:
            if (spent == true)
                toPlay = onCoinSpent;
            else
                toPlay = onCoinGained;

            StopAndPlay(coin, toPlay);
        }

        public void PlayModal(bool maximizing)
        {
            if (muted)
                return;

            // only plays one:
            if (maximizing == true)
                StopAndPlay(modalWindow, onMaximize);
            else
                StopAndPlay(modalWindow, onMinimize);
        }

        public enum BellType
        {
            StartDay,
            EndDay,
            EndSeason
        }
        public void PlayBellToll(BellType type)
        {
            if (muted)
                return;

            if(type == BellType.StartDay)
                StopAndPlay(bells, onBellStartDay);
            else if (type == BellType.EndDay)
                StopAndPlay(bells, onBellEndDay);
            else if (type == BellType.EndSeason)
                StopAndPlay(bells, onBellEndSeason);
        }

        /// <summary>
        /// Choosing None stops the environment source and clears its clip. A value not handled here
        /// changes nothing.
        /// </summary>
        public void PlayEnvironment(GameEnvironment env)
        {
            if (muted)
                return;

            if (env == GameEnvironment.MainMenu)
                StopAndPlay(environment, mainMenuLoop);
            else if (env == GameEnvironment.EndOfDay)
                StopAndPlay(environment, endOfDayLoop);
            else if (env == GameEnvironment.Tavern)
                StopAndPlay(environment, tavernLoop);
            else if (env == GameEnvironment.None)
                StopAndPlay(environment, null);
            else if (env == GameEnvironment.SeasonSpring)
                StopAndPlay(environment, seasonSpring);
            else if (env == GameEnvironment.SeasonSummer)
                StopAndPlay(environment, seasonSummer);
            else if (env == GameEnvironment.SeasonAutumn)
                StopAndPlay(environment, seasonAutumn);
            else if (env == GameEnvironment.SeasonWinter)
                StopAndPlay(environment, seasonWinter);
        }

        public void PlayGoToSleep()
        {
            if (muted)
                return;

            StopAndPlay(confession, onGoToSleep);
        }

        public void PlayEndDayTransitionSound()
        {
            if (muted)
                return;

            StopAndPlay(bells, endDayTransition);
        }

        public void PlayBurnOnStake()
        {
            if (muted)
                return;

            StopAndPlay(coin, burnOnStake);
        }

        public void PlayImprovement()
        {
            if (muted)
                return;
            StopAndPlay(coin, improvement);
        }
        public void PlayImprovementDing()
        {
            if (muted)
                return;
            StopAndPlay(coin, improvementDing);
        }
        public void PlayMagicPotion()
        {
            if (muted)
                return;
            StopAndPlay(coin, magicPotion);
        }

        /// <summary>
        /// Only the ambient environment source is paused or resumed, and only when it has a clip.
        /// One-shot sounds already playing carry on.
        /// </summary>
        public void SetMuted(bool muted)
        {
            this.muted = muted;
            if (environment.clip != null)
            {
                // pause the ambient music:
                if (muted)
                    environment.Pause();
                else
                    environment.Play();
            }
        }

        private void OnDestroy()
        {
            game.time.onGameEvent -= OnGameEvent;
        }

        // Private Methods
        private void StopAndPlay(AudioSource source, AudioClip clip)
        {
            // stop any audio that is currently playing:
            if (source.isPlaying)
                source.Stop();

            // set and play the indicated clip:
            source.clip = clip;
            // A null clip still stops the source and clears its clip, which silences it.
            if (clip != null)
                source.Play();
        }

        // Serialization and Load
        public JSONNode ToJSON()
        {
            JSONNode root = new JSONClass();

            root["muted"].AsBool = muted;

            return root;
        }

        public void FromJSON(JSONNode root)
        {
            if (root == null)
                return;

            // Only the flag is restored; environment playback is not paused or resumed here.
            muted = root["muted"].AsBool;
        }
    }
}
