// Stand-in for the Unity engine, not the engine itself: only the members that the game's scripts
// and the example call, doing their work in plain .NET. There is no renderer, sound or art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public static Vector3 zero => new Vector3();

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Vector2
    {
        public static Vector2 zero => new Vector2();
    }

    /// <summary>
    /// A blank placeholder: there is no art.
    /// </summary>
    public class Texture2D
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class GameObject
    {
        public string name;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal List<Component> componentes = new List<Component>();

        /// <summary>
        /// A new object belongs to the loaded scene.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Motor.Objetos.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T componente = new T();
            componente.gameObject = this;
            componentes.Add(componente);
            return componente;
        }

        public T GetComponent<T>()
        {
            return componentes.OfType<T>().FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Motor.Objetos.Where(o => o.tag == tag && o.activeSelf).ToArray();
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Motor.Iniciar(routine);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        List<Transform> hijos = new List<Transform>();

        public void SetParent(Transform parent)
        {
            parent.hijos.Add(this);
        }

        public Transform GetChild(int index)
        {
            return hijos[index];
        }
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        /// <summary>
        /// The texture now drawn as the cursor; null is the system cursor. Not a Unity member.
        /// </summary>
        public static Texture2D actual;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            actual = texture;
        }
    }

    /// <summary>
    /// Kept in a text file, one "key=value" a line, in the user's home folder unless the
    /// PLAYERPREFS_ARCHIVO setting names another file.
    /// </summary>
    public static class PlayerPrefs
    {
        static string Archivo => Environment.GetEnvironmentVariable("PLAYERPREFS_ARCHIVO")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".blackjack-prefs");

        static Dictionary<string, string> Leer()
        {
            if(!File.Exists(Archivo))
            {
                return new Dictionary<string, string>();
            }
            return File.ReadAllLines(Archivo).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
        }

        public static bool HasKey(string key)
        {
            return Leer().ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return Leer().TryGetValue(key, out string valor) ? int.Parse(valor) : 0;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, string> valores = Leer();
            valores[key] = value.ToString();
            File.WriteAllLines(Archivo, valores.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>
    /// There is no sound device: Play stands for the sound and makes none.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        public void Play()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class WaitForSeconds
    {
        internal float segundos;

        public WaitForSeconds(float seconds)
        {
            segundos = seconds;
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public static class Random
    {
        static System.Random azar = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return azar.Next(minInclusive, maxExclusive);
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>
        /// There is no browser: the address is written to the console.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine(url);
        }

        public static void Quit()
        {
            Motor.Terminado = true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Motor.Cargar(sceneBuildIndex);
        }
    }
}
