// Stand-in for UnityEngine.ScriptableObject: a data object created with CreateInstance (Awake and OnEnable run).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(className);
                if (t != null) return CreateInstance(t);
            }
            return null;
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Placeholders.FillData(so);
            EngineLoop.RegisterScriptableObject(so);
            EngineLoop.CallMessage(so, "Awake", null);
            EngineLoop.CallMessage(so, "OnEnable", null);
            return so;
        }
    }
}
