// Stand-in for the Unity engine: transforms, camera, canvas, sound, animation and asset types.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_LocalPosition;
        Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);
        Vector3 m_LocalEuler;
        Quaternion m_Rotation = Quaternion.identity;

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalEuler; } set { m_LocalEuler = value; } }
        public Quaternion rotation { get { return m_Rotation; } set { m_Rotation = value; } }
        public Transform parent { get { return m_Parent; } }

        /// <summary>
        /// Adds only parent positions, ignoring the parents' rotation and scale, unlike Unity,
        /// which applies the full parent transform.
        /// </summary>
        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : value + m_Parent.position * -1f; }
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            bool was = go.activeInHierarchy;
            m_Parent?.children.Remove(this);
            m_Parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays) position = world;
            Lifecycle.Changed(go, was);
        }

        public void SetAsFirstSibling() { MoveTo(0); }
        public void SetAsLastSibling() { MoveTo(-1); }

        void MoveTo(int index)
        {
            if (m_Parent == null) return;
            var list = m_Parent.children;
            list.Remove(this);
            list.Insert(index < 0 ? list.Count : index, this);
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        // The pivot is the centre.
        public Vector2 offsetMin
        {
            get { return anchoredPosition - sizeDelta * 0.5f; }
            set { Offsets(value, offsetMax); }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + sizeDelta * 0.5f; }
            set { Offsets(offsetMin, value); }
        }

        void Offsets(Vector2 min, Vector2 max)
        {
            sizeDelta = max - min;
            anchoredPosition = (min + max) * 0.5f;
        }

        public Rect rect
        {
            get
            {
                var p = m_Parent as RectTransform;
                float parentWidth = p == null ? Screen.width : p.rect.width;
                return new Rect { width = m_SizeDelta.x + parentWidth * (m_AnchorMax.x - m_AnchorMin.x) };
            }
        }
    }

    public struct Rect
    {
        public float width { get; set; }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 p = rect.position, min = p - rect.sizeDelta * 0.5f, max = p + rect.sizeDelta * 0.5f;
            return screenPoint.x >= min.x && screenPoint.y >= min.y && screenPoint.x <= max.x && screenPoint.y <= max.y;
        }
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // Returns the first active, enabled camera in creation order, unlike Unity, which
                // considers only cameras tagged MainCamera.
                foreach (var g in EngineLoop.objects)
                    if (g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        /// <summary>
        /// Returns the point unchanged, unlike Unity, which projects it through the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        /// <summary>
        /// Does nothing in this stub.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class Animation : Behaviour
    {
        /// <summary>
        /// Always false, unlike Unity, where it is true while an animation plays.
        /// </summary>
        public bool isPlaying { get { return false; } }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Ignores the state name and plays nothing.
        /// </summary>
        public void Play(string stateName) { }
    }

    public sealed class Sprite : Object
    {
        internal Sprite(string name) { this.name = name; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        internal static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        internal float len;
        internal int freq = 44100;

        public float length { get { return len; } }
        public int samples { get { return (int)(len * freq); } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The channels and stream arguments are ignored.
            return new AudioClip { name = name, len = (float)lengthSamples / frequency, freq = frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        float m_Time, m_Delay;
        bool m_Playing;

        public AudioClip clip { get; set; }
        public bool isPlaying { get { return m_Playing; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public int timeSamples
        {
            get { return clip == null ? 0 : (int)(m_Time * clip.freq); }
            set { if (clip != null) m_Time = (float)value / clip.freq; }
        }

        public void Play() { m_Playing = true; m_Delay = 0f; }
        public void PlayDelayed(float delay) { m_Playing = true; m_Delay = delay; }
        public void Pause() { m_Playing = false; }
        public void Stop() { m_Playing = false; m_Time = 0f; m_Delay = 0f; }
        /// <summary>
        /// Both do nothing, so no sound plays and no clip time passes, unlike Unity.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }

        internal void Advance(float dt)
        {
            if (!m_Playing) return;
            if (m_Delay > 0f)
            {
                m_Delay -= dt;
                if (m_Delay >= 0f) return;
                dt = -m_Delay;
                m_Delay = 0f;
            }
            m_Time += dt;
            if (clip == null || m_Time >= clip.length) Stop();
        }
    }

    public sealed class TextGenerator
    {
        internal static readonly TextGenerator empty = new TextGenerator();
        /// <summary>
        /// Reports no characters for any text, unlike Unity, which fills them in once text has been
        /// generated.
        /// </summary>
        public int characterCount { get { return 0; } }
        public IList<UICharInfo> characters { get { return new UICharInfo[0]; } }
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
    }
}
