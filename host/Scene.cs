// The scene that Unity loaded: builds what the game's scene gave it. One method, the start, that the tests call too.
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    public static class Scene
    {
        public static GameObject Build()
        {
            // UI pointer events such as taps need an EventSystem in the scene; this one is created
            // unparented and not returned.
            new GameObject("EventSystem", typeof(EventSystem));

            var sounds = new GameObject("Sounds").AddComponent<GARROTIX.Sounds>();
            // Fills every public instance field of Sounds by its type. Each AudioSource field gets
            // its own child object named after the field. Each AudioClip field is loaded from
            // Resources/Sounds/ plus the field name. Fields of other types are left untouched.
            foreach (var field in typeof(GARROTIX.Sounds).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(AudioSource))
                {
                    var source = new GameObject(field.Name, typeof(AudioSource));
                    source.transform.SetParent(sounds.transform);
                    field.SetValue(sounds, source.GetComponent<AudioSource>());
                }
                else if (field.FieldType == typeof(AudioClip))
                    field.SetValue(sounds, Resources.Load<AudioClip>("Sounds/" + field.Name));
            }

            var canvas = new GameObject("GameCanvas", typeof(RectTransform), typeof(Canvas));
            // The canvas starts inactive, so components added to it below get Awake only when it
            // is activated.
            canvas.SetActive(false);

            var loading = new GameObject("Loading", typeof(RectTransform), typeof(CanvasGroup));
            loading.transform.SetParent(canvas.transform);
            // LoadingScreen's self must point at the CanvasGroup on the same object.
            loading.AddComponent<LoadingScreen>().self = loading.GetComponent<CanvasGroup>();

            var iPhoneX = new GameObject("iPhoneX", typeof(RectTransform));
            iPhoneX.transform.SetParent(canvas.transform);
            iPhoneX.SetActive(false);

            var game = canvas.AddComponent<Game>();
            game.iPhoneXCheat = iPhoneX;
            game.loadingScreen = loading.GetComponent<LoadingScreen>();
            game.sounds = sounds;
            // If an asset is missing at one of these paths, Resources.Load leaves its field null.
            game.data = Resources.Load<GameData>("Game/GameData");
            game.time = Resources.Load<GameTime>("Game/GameTime");
            game.purse = Resources.Load<GARROTIX.Purse>("Game/Purse");
            game.sins = Resources.Load<GARROTIX.DeadlySins>("Game/DeadlySins");
            game.family = Resources.Load<GARROTIX.Family>("Game/Family");
            game.settlement = Resources.Load<Settlement>("Game/Settlement");
            game.missions = Resources.Load<GARROTIX.Missions>("Game/Missions");
            game.version = Resources.Load<SOLDANO.Version>("Game/Version");
            // Activating the canvas runs Game's Awake and OnEnable now, with every field above
            // already assigned; the canvas is returned as the scene root.
            canvas.SetActive(true);
            return canvas;
        }
    }
}
