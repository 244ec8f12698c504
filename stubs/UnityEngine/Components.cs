// Stand-in for the game engine: camera, animator, particles, sound and sprites. They draw and play
// nothing; they keep the values set on them so the start's screen print and the tests can read them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var camera in Host.Active<Camera>())
                    if (camera.tag == "MainCamera") return camera;
                return null;
            }
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        [System.NonSerialized] private Dictionary<string, object> parameters;

        private Dictionary<string, object> Parameters => parameters ??= new Dictionary<string, object>();

        public void SetFloat(string name, float value) { Parameters[name] = value; }

        public void SetBool(string name, bool value) { Parameters[name] = value; }

        // A trigger stays set: the stand-in has no states to consume it.
        public void SetTrigger(string name) { Parameters[name] = true; }

        public bool GetBool(string name) => Parameters.TryGetValue(name, out var v) && v is bool b && b;

        public void StartPlayback() { }
    }

    public class ParticleSystem : Component
    {
        private bool playing;
        private MinMaxCurve velocityX;

        public bool isPlaying => playing;

        public void Play() { playing = true; }

        public void Stop() { playing = false; }

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { system = this };

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem system;

            public MinMaxCurve x { get => system.velocityX; set => system.velocityX = value; }
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip here lasts half a second, so a sound that does not loop stops counting as
        /// playing 0.5 s after Play. In Unity, length is the clip's real duration and cannot be
        /// set.
        /// </summary>
        public float length = 0.5f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true, loop;
        private bool playing;
        private double startedAt;

        public bool isPlaying => playing && clip != null && (loop || Host.unscaledTime < startedAt + clip.length);

        public void Play()
        {
            playing = true;
            startedAt = Host.unscaledTime;
        }

        public void Stop() { playing = false; }

        internal override void OnActivated()
        {
            if (playOnAwake && enabled) Play();
        }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }
}
