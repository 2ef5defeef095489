// Stand-in for the Unity engine (not Unity's code, not Unity API): the host's input calls, what a
// person does on a touch screen. Pointer events go, as the event system sends them, to the
// nearest object up the parent chain that has an enabled handler for them; a handler that throws
// is logged and the others still run. Each call throws, and does nothing, when the object is
// missing, not active, under a CanvasGroup that lets pointers through, or not interactable.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static partial class Host
    {
        /// <summary>A tap: pointer down and up on the nearest handlers, then the click (Button.onClick,
        /// a Toggle's flip, the app's IPointerClickHandler) when the same object took the press.</summary>
        public static void Click(string path)
        {
            var go = Reachable(path);
            var press = HandlerObject<IPointerDownHandler>(go) ?? HandlerObject<IPointerClickHandler>(go);
            if (press == null) throw new InvalidOperationException(path + " takes no click: nothing on it or above it handles a pointer");
            var click = HandlerObject<IPointerClickHandler>(go);
            CheckInteractable(go, press, path);
            var data = Pointer(go);
            Send<IPointerDownHandler>(press, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            if (click == press) Send<IPointerClickHandler>(click, h => h.OnPointerClick(data));
        }

        /// <summary>The objects a press holds (Press down until up), and those of them a slide dragged.</summary>
        private static readonly HashSet<GameObject> sHeld = new HashSet<GameObject>(), sDragged = new HashSet<GameObject>();

        /// <summary>A press held on an object (pointer down), or let go there (pointer up, and the
        /// drag's end when a slide dragged it meanwhile): a tap that lasts, as a hold-to-record
        /// button takes it, or a finger kept on a slider.</summary>
        public static void Press(string path, bool down)
        {
            var go = Reachable(path);
            var press = HandlerObject<IPointerDownHandler>(go) ?? throw new InvalidOperationException(path + " takes no press");
            var data = Pointer(go);
            if (down) { sHeld.Add(press); Send<IPointerDownHandler>(press, h => h.OnPointerDown(data)); return; }
            sHeld.Remove(press);
            Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            if (sDragged.Remove(press)) Send<IEndDragHandler>(press, h => h.OnEndDrag(data));
        }

        /// <summary>Taps an InputField and types into it: the typed text replaces its text, one
        /// character at a time (onValueChanged each), then the edit ends (onEndEdit).</summary>
        public static void Type(string path, string text)
        {
            var go = Reachable(path);
            var field = Control<InputField>(go, path);
            Click(path);
            field.TypeText(text ?? "");
        }

        /// <summary>Taps a Toggle when it is not already as asked.</summary>
        public static void Toggle(string path, bool on)
        {
            var go = Reachable(path);
            var toggle = Control<UI.Toggle>(go, path);
            if (toggle.isOn == on) return;
            Click(path);
            if (toggle.isOn != on) throw new InvalidOperationException(path + " stays " + (toggle.isOn ? "on" : "off") + ": its toggle group keeps one on");
        }

        /// <summary>Drags a Slider to a value: pointer down, begin drag, the value (clamped to the
        /// slider's range; onValueChanged), drag, pointer up, end drag. A slider a press holds
        /// stays held: no pointer down or up, no end of the drag until the press lets go.</summary>
        public static void Slide(string path, float value)
        {
            var go = Reachable(path);
            var slider = Control<Slider>(go, path);
            var data = Pointer(go);
            bool held = sHeld.Contains(go);
            if (!held) Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            if (!held || sDragged.Add(go)) Send<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
            try { slider.value = value; }
            catch (Exception e) { Debug.LogException(e); }
            Send<IDragHandler>(go, h => h.OnDrag(data));
            if (held) return;
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            Send<IEndDragHandler>(go, h => h.OnEndDrag(data));
        }

        /// <summary>A key (a KeyCode name) pressed or let go.</summary>
        public static void Key(string name, bool down)
        {
            if (!Enum.TryParse<KeyCode>(name, true, out var key)) throw new ArgumentException("no key " + name);
            Input.SetKey(key, down);
        }

        /// <summary>A mouse button (0 left, 1 right, 2 middle) pressed or let go.</summary>
        public static void Mouse(int button, bool down)
        {
            if (button < 0 || button > 2) throw new ArgumentException("no mouse button " + button);
            Input.SetKey(KeyCode.Mouse0 + button, down);
        }

        /// <summary>An input axis (Horizontal, Mouse X, ...) held at a value until the next change.</summary>
        public static void Axis(string name, float value) { Input.SetAxis(name, value); }

        private static GameObject Reachable(string path)
        {
            var go = Require(path);
            if (!go.activeInHierarchy) throw new InvalidOperationException(path + " is not active");
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.blocksRaycasts)
                        throw new InvalidOperationException(path + " takes no pointer: the CanvasGroup on " + t.name + " lets pointers through");
            return go;
        }

        private static T Control<T>(GameObject go, string path) where T : Selectable
        {
            var control = Handlers<T>(go).FirstOrDefault();
            if (control == null) throw new InvalidOperationException("No enabled " + typeof(T).Name + " at " + path);
            if (!control.IsInteractable()) throw new InvalidOperationException(path + " is not interactable");
            return control;
        }

        /// <summary>The nearest Selectable from the object up to the one taking the press must be interactable.</summary>
        private static void CheckInteractable(GameObject go, GameObject press, string path)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var s = Handlers<Selectable>(t.gameObject).FirstOrDefault();
                if (s != null && !s.IsInteractable()) throw new InvalidOperationException(path + " is not interactable");
                if (s != null || t.gameObject == press) return;
            }
        }

        private static PointerEventData Pointer(GameObject go)
        {
            var p = (Vector2)go.transform.position;
            return new PointerEventData(EventSystem.current) { pointerId = -1, position = p, pressPosition = p };
        }

        /// <summary>The object's enabled components of a kind (not adding any to a placeholder).</summary>
        private static List<T> Handlers<T>(GameObject go)
        {
            return go.components.Where(c => !c.destroyed && c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();
        }

        private static GameObject HandlerObject<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        private static void Send<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (var h in Handlers<T>(go))
            {
                try { call(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
