// Stand-in for UnityEngine's built-in components: Camera, renderers and materials, Rigidbody
// (velocity and gravity, no collisions), AudioSource/AudioClip (playing for the clip's length),
// ParticleSystem (alive for its duration) and textures. Nothing is drawn or heard.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        Rect? rect;
        public Rect pixelRect { get => rect ?? new Rect(0, 0, Screen.width, Screen.height); set => rect = value; }
        public float aspect => pixelRect.width / pixelRect.height;
        public static Camera main => PlayerLoop.objects.Where(go => go.activeInHierarchy && go.tag == "MainCamera")
            .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component
    {
        /// <summary>Each renderer holds its own copy, as Unity's .material gives.</summary>
        public Material material { get; set; } = new Material();
    }

    public class MeshRenderer : Renderer { }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public void WakeUp() { }

        /// <summary>A force falling off linearly to zero at the radius, pushing away from the centre.</summary>
        public void AddExplosionForce(float force, Vector3 position, float radius)
        {
            Vector3 away = transform.position - position;
            float distance = away.magnitude;
            if (distance > radius) return;
            velocity += away.normalized * (force * (1f - distance / radius) * Time.deltaTime);
        }

        internal void Step()
        {
            if (isKinematic || destroyed || !gameObject.activeInHierarchy) return;
            velocity += new Vector3(0, -9.81f, 0) * Time.deltaTime;
            transform.position += velocity * Time.deltaTime;
        }
    }

    public enum AudioType { MPEG, OGGVORBIS }
    public enum AudioDataLoadState { Loaded }

    public class AudioClip : Object
    {
        /// <summary>Length in seconds; 0 for a streamed clip of unknown length, which plays until stopped.</summary>
        public float length { get; }
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        AudioClip playing;
        float startedAt;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying => playing != null && playing == clip &&
            (loop || playing.length == 0 || Time.time - startedAt < playing.length / Math.Abs(pitch));

        public void Play() { playing = clip; startedAt = Time.time; }
        public void Stop() => playing = null;
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
    }

    public class ParticleSystem : Component
    {
        float startedAt;
        public float duration { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public MainModule main => new MainModule(this);
        public bool IsAlive() => Time.time - startedAt < duration;
        internal override void OnCreate() => startedAt = Time.time;

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public Color startColor { get => system.startColor; set => system.startColor = value; }
        }
    }

    public enum TextureFormat { RGB24 }
    public enum ScaleMode { ScaleToFit }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { pixels = new Color[width * height]; }
        // Nothing is rendered, so the screen read back is blank.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public Color[] GetPixels(int miplevel) => (Color[])pixels.Clone();
    }
}

namespace UnityEngine.Rendering
{
    public static class OnDemandRendering { public static int renderFrameInterval { get; set; } = 1; }
}

namespace UnityStandardAssets.ImageEffects
{
    // Stand-ins for the image effects of Unity's standard assets: switches with nothing drawn.
    public class Bloom : UnityEngine.Behaviour { }
    public class MotionBlur : UnityEngine.Behaviour { }
}
