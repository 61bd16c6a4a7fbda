// Stand-in for the Unity engine and its IMGUI renderer, which run only inside the game: the members
// the plugin calls, and what the engine does to a plugin (messages, frames, coroutines, keys, the
// active scene). Nothing is rendered; GUI.drawn records, as text, what the last OnGUI drew.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour
    {
        private readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        // As Unity does: calls the method of that name, private or not, where there is one.
        public void SendMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }

        public void StartCoroutine(IEnumerator routine)
        {
            // A coroutine runs at once up to its first yield.
            if (routine.MoveNext())
            {
                coroutines.Add(routine);
            }
        }

        // One frame of the given length; the key, if any, is down for this frame only.
        public void RunFrame(float seconds, KeyCode? key = null)
        {
            Time.deltaTime = seconds;
            Input.down = key;
            SendMessage("Update");
            foreach (IEnumerator routine in coroutines.ToArray())
            {
                // A WaitForSeconds holds its coroutine until that much frame time has passed.
                if (routine.Current is WaitForSeconds wait && (wait.seconds -= seconds) > 0f)
                {
                    continue;
                }
                if (!routine.MoveNext())
                {
                    coroutines.Remove(routine);
                }
            }
            GUI.drawn.Clear();
            SendMessage("OnGUI");
            Input.down = null;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public enum KeyCode
    {
        F9
    }

    public static class Input
    {
        internal static KeyCode? down;

        public static bool GetKeyDown(KeyCode key)
        {
            return down == key;
        }
    }

    public static class Screen
    {
        public static int height = 1080;
    }

    public static class Mathf
    {
        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }
    }

    // Only the alpha is kept, for the record of what was drawn.
    public struct Color
    {
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.a = a;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    // Textures, offsets and styles are kept by the plugin but never rendered.
    public class Texture2D
    {
        public Texture2D(int width, int height)
        {
        }

        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply()
        {
        }
    }

    public class RectOffset
    {
        public RectOffset(int left, int right, int top, int bottom)
        {
        }
    }

    public enum FontStyle
    {
        Bold
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public RectOffset padding;
        public int fontSize;
        public FontStyle fontStyle;
        public bool richText;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
        }
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle label = new GUIStyle();
    }

    public class GUIContent
    {
        public static GUIContent none = new GUIContent();
    }

    public class GUILayoutOption
    {
    }

    public static class GUI
    {
        // What the last OnGUI drew, in order: the box, each label's text and the columns' starts.
        public static readonly List<string> drawn = new List<string>();
        public static GUISkin skin = new GUISkin();
        public static Color color = new Color(1f, 1f, 1f, 1f);

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
            drawn.Add($"[box x={position.x} y={position.y} w={position.width} h={position.height} alpha={color.a:0.00}]");
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
            GUI.drawn.Add("[column]");
        }

        public static void EndVertical()
        {
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.drawn.Add(text);
        }

        public static void Space(float pixels)
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static Scene activeScene;

        public static Scene GetActiveScene()
        {
            return activeScene;
        }

        public static void SetActiveScene(Scene scene)
        {
            activeScene = scene;
        }
    }
}
