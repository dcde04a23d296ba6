// Stand-in for the Unity engine's built-in components and assets (Camera, Canvas, Animator,
// ParticleSystem, renderers, Sprite, AudioSource, AudioClip, colliders). Not the real engine:
// each keeps the state the game sets, and AudioSource records what it plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float aspect = 16f / 9f;
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class Animator : Behaviour
    {
        /// <summary>Stand-in only: the state last played.</summary>
        public string CurrentState;

        public void Play(string stateName) { CurrentState = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { CurrentState = stateName; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public bool loop;
        private Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get { return _positions.Length; }
            set { System.Array.Resize(ref _positions, value); }
        }

        public void SetPositions(Vector3[] positions) { System.Array.Copy(positions, _positions, System.Math.Min(positions.Length, _positions.Length)); }
    }

    public class Sprite : Object
    {
        /// <summary>Stand-in only: a blank sprite with a name, as placeholder art.</summary>
        public static Sprite Create(string name) { return new Sprite { name = name }; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Stand-in only: names of the clips played and not muted, for the host to print.</summary>
        public static readonly List<string> Played = new List<string>();

        public AudioClip clip;
        public bool mute;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            if (!mute) Played.Add(clip.name);
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null && !mute) Played.Add(oneShot.name);
        }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }
}
