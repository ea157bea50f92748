// Stand-in for UnityEngine.Resources and TextAsset: assets the player registered with EngineLoop.AddResource.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            Object asset;
            return EngineLoop.s_Resources.TryGetValue(path, out asset) ? asset : null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // Every object the engine knows of, active or not, prefabs and resources included.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> result = new List<Object>();
            List<GameObject> all = new List<GameObject>(EngineLoop.s_Objects);
            all.AddRange(EngineLoop.s_Assets);
            foreach (GameObject go in all)
            {
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component c in go.m_Components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                    }
                }
            }
            foreach (Object asset in EngineLoop.s_Resources.Values)
            {
                if (type.IsInstanceOfType(asset) && !result.Contains(asset))
                {
                    result.Add(asset);
                }
            }
            return result.ToArray();
        }

        // Nothing is held that could be freed: unused assets are ordinary garbage here.
        public static void UnloadUnusedAssets()
        {
            // Unity returns an AsyncOperation from this call. The stub returns nothing and
            // collects garbage before it returns.
            GC.Collect();
        }
    }

    public class TextAsset : Object
    {
        [NonSerialized] readonly string m_Text;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            m_Text = text ?? string.Empty;
        }

        public string text
        {
            get { return m_Text; }
        }

        public byte[] bytes
        {
            get { return Encoding.UTF8.GetBytes(m_Text); }
        }

        public override string ToString()
        {
            return m_Text;
        }
    }
}
