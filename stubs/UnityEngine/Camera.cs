// Stand-in for the Unity engine: Camera, SpriteRenderer and ParticleSystem as plain state. A
// camera maps screen and world points as an orthographic camera at its position does (the screen
// centre is the camera's position; orthographicSize world units span half the screen height).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;

        private static List<Camera> Enabled()
        {
            List<Camera> list = new List<Camera>();
            foreach (GameObject go in PlayerLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is Camera cam && !cam.destroyed && cam.enabled) list.Add(cam);
            }
            return list;
        }

        /// <summary>
        /// The first enabled camera tagged MainCamera. The scene is not in the checkout, so when
        /// none is there the stand-in makes the scene's "Main Camera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Enabled()) if (c.CompareTag("MainCamera")) return c;
                GameObject go = new GameObject("Main Camera");
                go.tag = "MainCamera";
                return go.AddComponent<Camera>();
            }
        }

        /// <summary>The camera rendering now: nothing renders in the stand-in, so none.</summary>
        public static Camera current { get { return null; } }
        public static Camera[] allCameras { get { return Enabled().ToArray(); } }
        public static int allCamerasCount { get { return Enabled().Count; } }

        private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(p.x + (position.x - Screen.width * 0.5f) * k, p.y + (position.y - Screen.height * 0.5f) * k, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float k = UnitsPerPixel;
            return new Vector3((position.x - p.x) / k + Screen.width * 0.5f, (position.y - p.y) / k + Screen.height * 0.5f, position.z - p.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        private bool _playing;
        public bool isPlaying { get { return _playing; } }
        public void Play() { _playing = true; }
        public void Stop() { _playing = false; }
    }
}
