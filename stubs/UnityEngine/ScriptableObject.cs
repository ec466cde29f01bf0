// Stand-in for UnityEngine.ScriptableObject: a data object outside the scene (Awake/OnEnable when created or loaded).
using System;
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Wake(so);
            return so;
        }
        public static ScriptableObject CreateInstance(string className) => CreateInstance(Serial.FindType(className));
    }
}
