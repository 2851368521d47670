// Stand-in for Unity's built-in components and media assets: Camera, SphereCollider, Animator, Animation,
// AudioSource, ParticleSystem, Sprite, AudioClip, AnimationClip, VideoClip/VideoPlayer. They keep state only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }

        public static Camera[] allCameras => Engine.components.OfType<Camera>().Where(c => !c.destroyed && c.isActiveAndEnabled).ToArray();

        // A plain orthographic view of x and y around the camera; z is the distance along the view.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = transform.position;
            float halfHeight = m_OrthographicSize, halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3((position.x - c.x) / (2f * halfWidth) + 0.5f, (position.y - c.y) / (2f * halfHeight) + 0.5f, position.z - c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get => m_Center; set => m_Center = value; }

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal Vector3 WorldCenter => transform.position + m_Center;
    }

    public class Animator : Behaviour
    {
        // Stand-in only: what the game asked of the animator, readable by the host.
        public Dictionary<string, bool> bools { get; } = new Dictionary<string, bool>();

        public List<string> triggers { get; } = new List<string>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;

        public void SetTrigger(string name) => triggers.Add(name);
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public class AnimationClip : Object
    {
        public WrapMode wrapMode;

        // Stand-in: clips have no curves, so a clip that plays once lasts this long.
        public float length { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        [SerializeField] AnimationClip m_Clip;
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        AnimationClip playing;
        double startTime;

        public AnimationClip clip { get => m_Clip; set => m_Clip = value; }

        // Clips are made on demand, one per name.
        public AnimationClip GetClip(string name)
        {
            if (m_Clip != null && m_Clip.name == name)
            {
                return m_Clip;
            }
            if (!clips.TryGetValue(name ?? "", out var c))
            {
                clips[name ?? ""] = c = new AnimationClip { name = name };
            }
            return c;
        }

        public bool Play()
        {
            if (m_Clip == null)
            {
                return false;
            }
            playing = m_Clip;
            startTime = Time.now;
            return true;
        }

        /// <summary>
        /// This always returns true, and an unknown name gets a new empty clip from GetClip; Unity
        /// returns false when no clip has that name, and its GetClip returns null for such a name.
        /// </summary>
        public bool Play(string animation)
        {
            playing = GetClip(animation);
            startTime = Time.now;
            return true;
        }

        public void Stop() => playing = null;

        public bool isPlaying => playing != null
            && (playing.wrapMode == WrapMode.Loop || playing.wrapMode == WrapMode.PingPong || playing.wrapMode == WrapMode.ClampForever
                || Time.now < startTime + playing.length);
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_Volume = 1f;
        bool playing;

        // Stand-in only: every clip started by Play or PlayOneShot, in order.
        [NonSerialized] public List<AudioClip> played = new List<AudioClip>();

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }

        public bool loop { get => m_Loop; set => m_Loop = value; }

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }

        /// <summary>
        /// isPlaying stays true after Play until Stop is called, even for a clip that does not
        /// loop, whereas in Unity it turns false once the clip has finished.
        /// </summary>
        public bool isPlaying => playing;

        public void Play()
        {
            if (m_Clip != null)
            {
                playing = true;
                played.Add(m_Clip);
            }
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>
        /// This stub only records the clip: volumeScale is ignored and isPlaying is left unchanged,
        /// whereas in Unity a one-shot plays the sound and the source reports isPlaying while it
        /// sounds.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
            {
                played.Add(clip);
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class Sprite : Object
    {
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
    }

    public class VideoPlayer : Behaviour
    {
        [SerializeField] VideoClip m_Clip;

        public VideoClip clip { get => m_Clip; set => m_Clip = value; }

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = m_Clip != null;

        public void Stop() => isPlaying = false;
    }
}
