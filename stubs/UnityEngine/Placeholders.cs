// Stand-in for the UnityEngine engine API (part of the project's stubs): assets and art as blank
// placeholders (nothing is drawn), the Animator playing blank clips (only time and clip events),
// yield instructions, attributes, GUI and the Android bridge (there is no Android VM, so calls do
// nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // ---------------------------------------------------------------- assets

    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset() : this("") { }

        /// <summary>Stand-in only: a text asset holding <paramref name="text"/>.</summary>
        public TextAsset(string text) => content = text ?? "";

        public string text => content;
        public override string ToString() => content;
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Font : Object { }
    public class Shader : Object { }
    public class Material : Object { }
    public class Sprite : Object { }

    // ---------------------------------------------------------------- components that would draw or animate

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SnapshotGameObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    foreach (Camera c in go.GetComponents<Camera>())
                        if (c.enabled) return c;
                }
                return null;
            }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public struct AnimatorStateInfo
    {
        readonly float normalized;

        internal AnimatorStateInfo(float normalized) => this.normalized = normalized;

        /// <summary>The play head over the clip's length: past 1 once the clip has played through.</summary>
        public float normalizedTime => normalized;
    }

    /// <summary>An event of a clip: the function sent to the animated object when the play head passes time (seconds).</summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    /// <summary>A blank clip: nothing moves. Stand-in only: its length is data (there are no curves to measure).</summary>
    public class AnimationClip : Object
    {
        public float length = 1f;
        public AnimationEvent[] events;
    }

    /// <summary>
    /// Plays blank clips. Play puts the play head on a state (the clip of that name in clips, a blank
    /// clip of 1 second when there is none); each frame it moves by the frame's time times speed while
    /// the Animator is enabled and its object active, and the clip's events are sent to the object as
    /// the head passes them. Parameters (SetInteger...) drive no transitions.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>Stand-in only: the clips of the Animator's controller, named by the state that plays them (a prefab file lists them).</summary>
        public AnimationClip[] clips;

        public float speed { get; set; } = 1f;

        string state;
        float head;

        /// <summary>From the start when another state is playing, else where it is.</summary>
        public void Play(string stateName)
        {
            if (stateName != state) Play(stateName, 0, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            head = normalizedTime * Length();
        }

        /// <summary>Back to the default state: nothing playing.</summary>
        public void Rebind()
        {
            state = null;
            head = 0f;
        }

        public void SetInteger(string name, int value) { }
        public void SetBool(string name, bool value) { }
        public void SetTrigger(string name) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new(head / Length());

        AnimationClip Clip()
        {
            if (clips != null)
                foreach (AnimationClip c in clips)
                    if (c != null && c.name == state) return c;
            return null;
        }

        float Length()
        {
            AnimationClip clip = Clip();
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }

        /// <summary>Called by Engine.Frame after the scripts' Update.</summary>
        internal void Advance(float deltaTime)
        {
            if (state == null || !enabled || gameObject == null || !gameObject.activeInHierarchy) return;
            float from = head;
            head += deltaTime * speed;
            AnimationClip clip = Clip();
            if (clip?.events == null) return;
            foreach (AnimationEvent e in (AnimationEvent[])clip.events.Clone())
                if (e.time > from && e.time <= head) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
        }
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Linear interpolation between keys, clamped at both ends. With no keys given, the curve from (0,0) to (1,1).</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve() : this(new Keyframe(0f, 0f), new Keyframe(1f, 1f)) { }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = (Keyframe[])keys.Clone();
            Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time > keys[i].time) continue;
                Keyframe a = keys[i - 1], b = keys[i];
                float span = b.time - a.time;
                return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
            }
            return keys[keys.Length - 1].value;
        }
    }

    // ---------------------------------------------------------------- enums, yield instructions, attributes

    public enum SpriteAlignment { Center, TopLeft, TopCenter, TopRight, LeftCenter, RightCenter, BottomLeft, BottomCenter, BottomRight, Custom }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        /// <summary>Stand-in only: public so the game's own coroutine runner can read the wait.</summary>
        public float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>AddComponent adds the required components first.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] Types;

        public RequireComponent(Type requiredComponent) => Types = new[] { requiredComponent };
        public RequireComponent(Type requiredComponent, Type requiredComponent2) => Types = new[] { requiredComponent, requiredComponent2 };
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) =>
            Types = new[] { requiredComponent, requiredComponent2, requiredComponent3 };
    }

    // ---------------------------------------------------------------- GUI and Android

    public static class GUI
    {
        private static readonly Dictionary<Rect, string> shown = new Dictionary<Rect, string>();

        /// <summary>Nothing is drawn: the text screen prints a label's text when it changes.</summary>
        public static void Label(Rect position, string text)
        {
            if (shown.TryGetValue(position, out string old) && old == text)
            {
                return;
            }
            shown[position] = text;
            Console.WriteLine("[GUI] " + text);
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
