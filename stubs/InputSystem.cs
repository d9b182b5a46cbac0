// Stand-in of the Input System (UnityEngine.InputSystem), reading a project's .inputactions asset, and of the
// legacy Input class that reads the same mouse and keyboard.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    // Stand-in only: the devices, set by the example's commands; a control is a path such as <Keyboard>/a.
    public static class InputSystem
    {
        internal static HashSet<string> held = new HashSet<string>(), heldLastFrame = new HashSet<string>();
        internal static readonly List<InputActionMap> enabledMaps = new List<InputActionMap>();
        public static Vector2 mousePosition = new Vector2(960, 540);
        public static Vector2 scroll;

        public static void Press(string control) => held.Add(control);
        public static void Release(string control) => held.Remove(control);

        internal static Vector2 Read(string control) => control == "<Mouse>/scroll" ? scroll
            : control == "<Mouse>/position" ? mousePosition : new Vector2(held.Contains(control) ? 1 : 0, 0);

        internal static void BeginFrame()
        {
            foreach (InputAction action in enabledMaps.ToArray().SelectMany(m => m.actions)) action.Evaluate();
        }

        internal static void EndFrame()
        {
            heldLastFrame = new HashSet<string>(held);
            scroll = Vector2.zero;
        }

        internal static void Reset()
        {
            held.Clear();
            heldLastFrame.Clear();
            enabledMaps.Clear();
            mousePosition = new Vector2(960, 540);
            scroll = Vector2.zero;
        }
    }

    public class InputActionAsset
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();

        // Reads Unity's JSON form: maps of actions, and bindings that are a path or a composite with parts.
        public static InputActionAsset FromJson(string json)
        {
            InputActionAsset asset = new InputActionAsset();
            using JsonDocument doc = JsonDocument.Parse(json);
            foreach (JsonElement m in doc.RootElement.GetProperty("maps").EnumerateArray())
            {
                InputActionMap map = new InputActionMap { name = m.GetProperty("name").GetString() };
                foreach (JsonElement a in m.GetProperty("actions").EnumerateArray())
                    map.actions.Add(new InputAction { name = a.GetProperty("name").GetString() });
                InputAction.Binding composite = null;
                foreach (JsonElement b in m.GetProperty("bindings").EnumerateArray())
                {
                    string path = b.GetProperty("path").GetString();
                    if (b.TryGetProperty("isPartOfComposite", out JsonElement part) && part.GetBoolean())
                        composite.parts[b.GetProperty("name").GetString()] = path;
                    else
                    {
                        bool isComposite = b.TryGetProperty("isComposite", out JsonElement c) && c.GetBoolean();
                        composite = new InputAction.Binding { path = path, parts = isComposite ? new Dictionary<string, string>() : null };
                        map.FindAction(b.GetProperty("action").GetString()).bindings.Add(composite);
                    }
                }
                asset.maps.Add(map);
            }
            return asset;
        }

        /// <summary>
        /// Only an exact name matches here, and IDs are never looked up; Unity's FindActionMap also
        /// accepts an ID and compares names ignoring case.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId) => maps.Find(m => m.name == nameOrId);
    }

    public class InputActionMap
    {
        public string name;
        internal readonly List<InputAction> actions = new List<InputAction>();
        /// <summary>
        /// As with FindActionMap, only an exact name matches, while Unity's FindAction also takes
        /// an ID and ignores case.
        /// </summary>
        public InputAction FindAction(string nameOrId) => actions.Find(a => a.name == nameOrId);
        public void Enable() { if (!InputSystem.enabledMaps.Contains(this)) InputSystem.enabledMaps.Add(this); }
        public void Disable()
        {
            InputSystem.enabledMaps.Remove(this);
            foreach (InputAction action in actions) action.value = Vector2.zero;
        }
    }

    public class InputAction
    {
        internal class Binding
        {
            public string path;
            public Dictionary<string, string> parts;

            float Part(string part) => parts.TryGetValue(part, out string control) ? InputSystem.Read(control).x : 0f;
            // A 2DVector composite: right minus left, up minus down.
            public Vector2 Value => parts == null ? InputSystem.Read(path) : new Vector2(Part("right") - Part("left"), Part("up") - Part("down"));
        }

        public struct CallbackContext { }

        public string name;
        internal readonly List<Binding> bindings = new List<Binding>();
        internal Vector2 value;
        public event Action<CallbackContext> performed;

        public T ReadValue<T>() where T : struct => (T)(object)value;

        // The strongest binding wins; performed is raised when the action is actuated.
        internal void Evaluate()
        {
            bool wasActuated = value.magnitude > 0f;
            value = bindings.Select(b => b.Value).OrderByDescending(v => v.magnitude).FirstOrDefault();
            // performed is raised only when the value goes from zero to nonzero, whatever the
            // action's type, which the JSON reading skips; in Unity a Value action raises
            // performed again each time its value changes while it stays actuated.
            if (wasActuated || value.magnitude <= 0f) return;
            try { performed?.Invoke(new CallbackContext()); }
            catch (Exception e) { Console.Error.WriteLine($"{name}: {e}"); }
        }
    }
}

namespace UnityEngine
{
    public enum KeyCode { Mouse0 = 323, Mouse1 = 324 }

    public static class Input
    {
        static string Control(KeyCode key) => key == KeyCode.Mouse0 ? "<Mouse>/leftButton" : "<Mouse>/rightButton";
        public static Vector3 mousePosition => InputSystem.InputSystem.mousePosition;
        public static bool GetKey(KeyCode key) => InputSystem.InputSystem.held.Contains(Control(key));
        public static bool GetKeyDown(KeyCode key) => GetKey(key) && !InputSystem.InputSystem.heldLastFrame.Contains(Control(key));
        public static bool GetKeyUp(KeyCode key) => !GetKey(key) && InputSystem.InputSystem.heldLastFrame.Contains(Control(key));
    }
}
