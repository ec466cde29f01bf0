/*
 * Runs the confession booth: bringing a person in starts or advances the skin's person viewport,
 * and OnPersonEntered and OnPersonLeft forward the matching Event to the one registered callback.
 * BringInAsync and RemovePersonAsync swap that callback for one that only flags completion, wait
 * frame by frame, then put the earlier callback back, so a coroutine can wait on the transition.
 * The component registers on the back-key stack when it wakes and unregisters on destroy, and the
 * back key opens an exit confirmation only while a person is present.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Confessionary : MonoBehaviour, SOLDANO.BackKeyReceiver {
  public enum Event {
    Bogus,
    PersonEntered,
    PersonLeft
  }

  public Game game;
  public ConfessionCard card;
  public RectTransform skinParent;
  /// <summary>
  /// Null while the booth is empty; BringIn reads the old value to choose between starting and
  /// advancing the viewport.
  /// </summary>
  public IPerson current { get; protected set; }
  /// <summary>
  /// Holds a single listener, so each registration replaces the one before it.
  /// </summary>
  public UnityAction<Event> callback { get; protected set; }
  public ConfessionarySkin skin { get; protected set; }

  /// <summary>
  /// Awake already runs inside Instantiate for an active prefab, so the game it found by the
  /// GameCanvas object is then replaced by the one passed in.
  /// </summary>
  public static Confessionary Spawn(Game game) {
    GameObject prefab = game.uiPrefabs.ConfessionaryPrefab;
    GameObject go = Instantiate(prefab, game.rt);
    Confessionary c = go.GetComponent<Confessionary>();
    c.game = game;

    return c;
  }

  public void Awake() {
    game = GameObject.Find("GameCanvas").GetComponent<Game>();
    skin = game.skins.GetSkin(this);

    SOLDANO.BackStack.Register(this);
  }

  public void SetSkin(ConfessionarySkin skin) {
    this.skin = skin;
    skin.Initialize(this);
  }

  public void Reset() {
    current = null;
    card.Reset();
    skin.personViewport.Reset();
  }

  public void RegisterCallback(UnityAction<Event> callback) {
    this.callback = callback;
  }

  /// <summary>
  /// The first person starts the viewport; a person arriving while someone is still set advances it
  /// with Next instead.
  /// </summary>
  public void BringIn(IPerson person) {
    IPerson previous = current;
    current = person;

    if (previous == null) {
      skin.personViewport.Begin();
    } else {
      skin.personViewport.Next();
    }
  }

  public void OnPersonEntered() {
    if (current == null) {
      Debug.LogWarning("[Confessionary] There's no person set, although a person entered.");
      return;
    }
    // HACK: this shouldn't be here
    if (current is StoryPerson) {
      StoryPerson sp = current as StoryPerson;
      if (sp.achievementEnabled) {
        sp.SetInUse();
      }
    } else if (current is ScriptedPerson) {
      ScriptedPerson spp = current as ScriptedPerson;
      spp.HandleAchievableStatus();
    }

    // sounds
    try {
      // A failure getting or playing the mumble is only logged, so the entered event still reaches
      // the callback.
      AudioClip mumble = game.situationHandler.GetActive().GetMumble();
      game.sounds.PlayMumble(mumble);
    } catch(System.Exception e) {
      Debug.LogWarning("[Confessionary] Failed to play sound: " + e.Message
          + "\n" + e.StackTrace);
    }

    if (callback != null) {
      callback(Event.PersonEntered);
    } else {
      Debug.LogWarning("[Confessionary] No listener set for confesisonary event.");
    }
  }

  public void RemovePerson() {
    if (current == null) {
      Debug.LogWarning("[Confessionary] No person to remove.");
      return;
    }
    // The viewport is ended with no follow-up person, and current is cleared at once rather than
    // when the leave event arrives.
    skin.personViewport.End(null);
    current = null;
  }

  public void OnPersonLeft() {
    if (callback != null) {
      callback(Event.PersonLeft);
    } else {
      Debug.LogWarning("[Confessionary] No listener set for confesisonary event.");
    }
  }

  void OnDestroy() {
    SOLDANO.BackStack.Unregister(this);
  }

  /// <summary>
  /// Finishes only after a PersonEntered event; the earlier callback is restored after that.
  /// </summary>
  public IEnumerator BringInAsync(IPerson person) {
    UnityAction<Event> cachedCB = callback;
    bool isDone = false;
    callback = delegate(Event cEvent) {
      if (cEvent == Event.PersonEntered) {
        isDone = true;
      }
    };
    BringIn(person);
    while (!isDone) {
      yield return null;
    }
    callback = cachedCB;
  }

  /// <summary>
  /// Waits for running animations before swapping the callback, then finishes once PersonLeft
  /// arrives.
  /// </summary>
  public IEnumerator RemovePersonAsync() {
    yield return AnimationWaiter.Run();
    UnityAction<Event> cachedCB = callback;
    bool isDone = false;
    callback = delegate(Event cEvent) {
      if (cEvent == Event.PersonLeft) {
        isDone = true;
      }
    };
    RemovePerson();
    while (!isDone) {
      yield return null;
    }
    callback = cachedCB;
  }

  /// <summary>
  /// Pauses time only after the FirstAceCard tutorial step has been played; before that the tap
  /// does nothing here.
  /// </summary>
  public void OnSinCategoriesTapped() {
    if (!game.tutorials.IsPlayed(GARROTIX.Tutorials.Step.FirstAceCard)) {
      return;
    }

    game.time.SetPaused(true);
  }

  public void AndroidBackKey() {
    if (current != null) {
      ExitConfirmationPopup.Spawn(game.rt);
    }
  }
}
