// Stand-in for the game engine's (UnityEngine) camera, sprites and sound: an orthographic camera that maps
// screen to world through its viewport rect, blank named placeholder sprites (the art is missing), and an
// AudioSource that prints that it played. Only the members that src/ and the console player call.
using System;

namespace UnityEngine
{
    public class Camera : Component
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>
        /// The first camera of the live scene.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float viewportX = (screen.x - rect.x * Screen.width) / (rect.width * Screen.width);
            float viewportY = (screen.y - rect.y * Screen.height) / (rect.height * Screen.height);
            return transform.position + new Vector3((viewportX * 2f - 1f) * HalfWidth, (viewportY * 2f - 1f) * orthographicSize, screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 offset = world - transform.position;
            float viewportX = (offset.x / HalfWidth + 1f) / 2f;
            float viewportY = (offset.y / orthographicSize + 1f) / 2f;
            return new Vector3((rect.x + viewportX * rect.width) * Screen.width, (rect.y + viewportY * rect.height) * Screen.height, offset.z);
        }

        private float HalfWidth => orthographicSize * (rect.width * Screen.width) / (rect.height * Screen.height);
    }

    /// <summary>
    /// A blank placeholder picture that has only its name.
    /// </summary>
    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class AudioSource : Component
    {
        public void Play() => Console.WriteLine($"[sound] {gameObject.name} played");
    }
}
