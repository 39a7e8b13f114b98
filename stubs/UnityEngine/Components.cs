// Stand-in for the Unity engine's components and assets (not the engine itself): bodies
// keep their motion for Physics.Step, drawing and sound keep their values and print what a
// player would see or hear.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1;
        public float mass = 1;

        // Force acts over one fixed step, an impulse at once.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity = velocity + force * ((mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1) / mass);
        }
        public void AddTorque(float torque) { angularVelocity += torque * Time.fixedDeltaTime / mass; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public void AddForce(float x, float y, float z) { velocity = velocity + new Vector3(x, y, z) * (Time.fixedDeltaTime / mass); }
    }

    public class Collider : Component { }

    public class Collision2D
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
    }

    public class Material { public Texture mainTexture; }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class SpriteRenderer : Renderer { public Sprite sprite; }
    public class ParticleSystemRenderer : Renderer { public float velocityScale; }

    public class ParticleSystem : Component
    {
        public float startSpeed, startLifetime, emissionRate;
        public int maxParticles;
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        float _volume = 1;
        public float volume { get { return _volume; } set { _volume = Math.Clamp(value, 0, 1); } }
        /// <summary>
        /// volumeScale and the source's volume are ignored here, and the clip is only named on the
        /// console; Unity plays it at volume times volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            Console.WriteLine("sound: " + (clip ? clip.name : "(none)"));
        }
    }

    public class TextMesh : Component { public string text = ""; }

    public class Animator : Component
    {
        /// <summary>
        /// Only prints the state's name and no animation runs, unlike Unity, where Play switches
        /// the Animator to that state.
        /// </summary>
        public void Play(string stateName) { Console.WriteLine("animation: " + name + " " + stateName); }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;

        // Orthographic: the screen spans 2 x orthographicSize in height around the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Takes the size from a PNG header; no pixels are kept.
        public bool LoadImage(byte[] data)
        {
            // Any data of 24 bytes or more is accepted, with no check of the PNG signature, and
            // other formats are read the same way. Unity decodes PNG and JPG pixels and returns
            // false for data it cannot read.
            if (data.Length < 24) return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        // A blank (black) RGB PNG of the texture's size.
        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            header.Write(BigEndian(width)); header.Write(BigEndian(height));
            header.Write(new byte[] { 8, 2, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                for (int row = 0; row < height; row++) z.Write(new byte[1 + width * 3]);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian(data.Length)); s.Write(body); s.Write(BigEndian((int)~crc));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object[]> assets = new Dictionary<string, Object[]>(StringComparer.OrdinalIgnoreCase);

        // Host: registers assets under a path; a GameObject becomes a prefab, out of the scene.
        public static void Add(string path, params Object[] items)
        {
            foreach (var go in items.OfType<GameObject>()) MakeAsset(go);
            assets[path] = items;
        }

        static void MakeAsset(GameObject go)
        {
            go.asset = true;
            Engine.objects.Remove(go);
            foreach (var child in go.transform.children) MakeAsset(child.gameObject);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            return assets.TryGetValue(path, out var items) ? items.FirstOrDefault(type.IsInstanceOfType) : null;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return assets.TryGetValue(path, out var items) ? items.OfType<T>().ToArray() : new T[0];
        }
    }
}
