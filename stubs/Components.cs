// Stand-in for the Unity engine's components and services that the scripts use: physics
// (axis-aligned BoxColliders, Raycast, triggers, gravity), Camera with a plain perspective
// projection, renderers, textures that keep their PNG bytes, audio that prints what plays, UI,
// the event system, scene management and WWW on HttpClient (which honours http_proxy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine.Events;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; }
    }

    /// <summary>An axis-aligned box: the object's rotation is not applied.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.position + Vector3.Scale(transform.lossyScale, center);
            Vector3 half = Vector3.Scale(transform.lossyScale, size) * 0.5f;
            half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            min = c - half;
            max = c + half;
        }
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public Vector3 velocity;
        /// <summary>
        /// Sets the position at once; Unity applies MovePosition at the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
    }

    public static class Physics
    {
        static readonly HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        static IEnumerable<T> Live<T>() where T : Component
        {
            return Host.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());
        }

        static bool Overlap(Collider a, Collider b)
        {
            a.Bounds(out Vector3 amin, out Vector3 amax);
            b.Bounds(out Vector3 bmin, out Vector3 bmax);
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        /// <summary>Against enabled, active, non-trigger boxes in the mask; a box holding the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            Vector3 d = direction / direction.magnitude;
            // Trigger boxes are skipped here, whereas Unity's raycasts hit triggers by default.
            // Only BoxColliders can be hit at all.
            foreach (BoxCollider box in Live<BoxCollider>().Where(b => b.enabled && !b.isTrigger && (layerMask & (1 << b.gameObject.layer)) != 0)) {
                box.Bounds(out Vector3 min, out Vector3 max);
                float near = 0f, far = maxDistance;
                bool inside = true, missed = false;
                float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
                for (int i = 0; i < 3 && !missed; i++) {
                    if (o[i] < lo[i] || o[i] > hi[i]) inside = false;
                    if (Math.Abs(dir[i]) < 1e-8f) {
                        if (o[i] < lo[i] || o[i] > hi[i]) missed = true;
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    if (near > far) missed = true;
                }
                if (missed || inside || near >= best) continue;
                best = near;
                hitInfo = new RaycastHit { collider = box };
            }
            return hitInfo.collider != null;
        }

        /// <summary>One fixed step: gravity for Rigidbodies that use it, then OnTriggerEnter to a
        /// Rigidbody's object whose collider starts to overlap a trigger.</summary>
        internal static void Step()
        {
            // Bodies fall freely here: no solid collider stops them, unlike Unity.
            foreach (Rigidbody rb in Live<Rigidbody>().ToList()) {
                if (!rb.useGravity) continue;
                rb.velocity = rb.velocity + new Vector3(0f, -9.81f, 0f) * Time.fixedDeltaTime;
                rb.transform.position = rb.transform.position + rb.velocity * Time.fixedDeltaTime;
            }
            List<Collider> triggers = Live<Collider>().Where(c => c.enabled && c.isTrigger).ToList();
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            foreach (Rigidbody rb in Live<Rigidbody>().ToList()) {
                foreach (Collider own in rb.gameObject.components.OfType<Collider>().Where(c => c.enabled && !c.destroyed)) {
                    foreach (Collider trigger in triggers.Where(t => t.gameObject != rb.gameObject && Overlap(own, t))) {
                        Tuple<Collider, Collider> pair = Tuple.Create(own, trigger);
                        now.Add(pair);
                        if (touching.Contains(pair)) continue;
                        // Only the Rigidbody's object receives OnTriggerEnter here. Unity also
                        // sends it to the trigger's object, and sends OnTriggerStay and
                        // OnTriggerExit, which this stub never does.
                        foreach (MonoBehaviour m in rb.gameObject.components.OfType<MonoBehaviour>().ToList()) Host.Send(m, "OnTriggerEnter", trigger);
                    }
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public static Camera main {
            get { return Host.SceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }
        /// <summary>Perspective: the camera looks down its forward axis; y grows up the screen.</summary>
        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (point - transform.position);
            float f = Screen.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return new Vector3(Screen.width / 2f + p.x / p.z * f, Screen.height / 2f + p.y / p.z * f, p.z);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    /// <summary>material gives this renderer its own copy of the shared one, as Unity does.</summary>
    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized] Material instance;
        public Material material {
            get {
                // The copy carries only the name and colour, and its name lacks the " (Instance)"
                // suffix Unity adds.
                if (instance == null) instance = new Material { name = sharedMaterial == null ? "" : sharedMaterial.name, color = sharedMaterial == null ? Color.white : sharedMaterial.color };
                return instance;
            }
            set { sharedMaterial = instance = value; }
        }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Prints a line instead of driving an animation.
        /// </summary>
        public void SetTrigger(string name) { Console.WriteLine("[animation] " + gameObject.name + " " + name); }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Empty: no particles are emitted, unlike Unity.
        /// </summary>
        public void Play() { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play()
        {
            // isPlaying stays true until Stop is called, whereas Unity clears it when the clip
            // ends.
            isPlaying = true;
            Console.WriteLine("[sound] " + (clip != null ? clip.name : name));
        }
        public void Stop() { isPlaying = false; }
    }

    public enum TextureFormat { RGB24 }
    public enum TextureWrapMode { Clamp }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode;
    }

    /// <summary>Keeps the PNG bytes it was loaded from; the size comes from the PNG header.</summary>
    public class Texture2D : Texture
    {
        byte[] png;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            // JPG data returns false here, while Unity's LoadImage also reads JPG.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
            png = data;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
        /// <summary>
        /// Gives back the bytes last loaded, or null if none were; Unity encodes the texture's
        /// current pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return png; }
        // No renderer runs here, so a capture holds no pixels: the share sheet gets a blank
        // screen-size picture.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    /// <summary>Fetches with HttpClient; a coroutine that yields it resumes once the answer (or the
    /// failure) is in, within the frame.</summary>
    public class WWW
    {
        byte[] bytes;
        internal readonly System.Threading.Tasks.Task fetch;
        public string error { get; private set; }
        public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture {
            get {
                Texture2D t = new Texture2D(8, 8) { name = System.IO.Path.GetFileNameWithoutExtension(url) };
                t.LoadImage(bytes);
                return t;
            }
        }

        readonly string url;

        public WWW(string url)
        {
            this.url = url;
            fetch = Fetch(url);
        }

        async System.Threading.Tasks.Task Fetch(string url)
        {
            try {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) }) {
                    HttpResponseMessage answer = await client.GetAsync(url);
                    if (answer.IsSuccessStatusCode) bytes = await answer.Content.ReadAsByteArrayAsync();
                    else error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
                }
            } catch (Exception e) {
                error = e.Message;
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }

        internal UnityEvent Copy(Func<Object, Object> map)
        {
            UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (UnityAction call in listeners) {
                copy.listeners.Add(call.Target is Object target ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), map(target), call.Method) : call);
            }
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        /// <summary>The alpha CrossFadeAlpha animates, apart from color.</summary>
        public float crossFadeAlpha { get; private set; } = 1f;

        /// <summary>
        /// ignoreTimeScale is ignored: the fade always runs on scaled time, so at timeScale 0 it
        /// stalls where Unity would go on. StopAllCoroutines also ends every other coroutine on
        /// this graphic, which Unity's fade does not do.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            StopAllCoroutines();
            StartCoroutine(CrossFading(alpha, duration));
        }

        IEnumerator CrossFading(float alpha, float duration)
        {
            float from = crossFadeAlpha;
            for (float t = 0; t < duration; t += Time.deltaTime) {
                crossFadeAlpha = Mathf.Lerp(from, alpha, t / duration);
                yield return null;
            }
            crossFadeAlpha = alpha;
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        void Awake() { current = this; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame, as Unity does.</summary>
        public static void LoadScene(int sceneBuildIndex) { Host.RequestScene(sceneBuildIndex); }
        public static Scene GetActiveScene() { return new Scene { buildIndex = Host.activeScene }; }
    }
}
