// Stand-in for the Unity engine (not Unity's code): prefab files. A prefab holds what a view's code
// never says, set in the inspector: which method a control's event calls, which object a serialized
// field points at, which children start hidden. Here a prefab is a small text file,
// Resources/<path>.prefab, one fact a line ('#' starts a comment):
//   call PATH EVENT TARGET.METHOD [ARG]   PATH the control ("." the root); EVENT onClick, onValueChanged,
//                                         onEndEdit, or Kind.event (Toggle.onValueChanged); TARGET a
//                                         component type (or GameObject) on the root, or childpath:Type; ARG a
//                                         fixed int/float/bool/string argument (the rest of the line),
//                                         else a one-parameter method gets the event's own value
//   field TARGET.FIELD PATH [PATH ...]    a serialized reference (one per PATH for an array or List,
//                                         split at ';' when a path holds a space)
//   hide PATH                             a child that starts inactive
//   add PATH:Type                         a control no call or field names (an InputField the code only reads)
//   anim PATH STATE SECONDS TARGET.METHOD an animation event: the method runs SECONDS after the
//                                         Animator on PATH starts to play STATE
//   set TARGET.MEMBER VALUE               a plain serialized value (a slider's range, a toggle's state; a
//                                         list's items, or a Vector2's x and y, split at ','); set
//                                         PATH:GameObject.placeholder false: an object whose children are only
//                                         those named above it and those the code makes (a list's rows), so
//                                         Find gives null for another
// A path may hold spaces. On an engine control, field sets a reference property (Toggle.group).
// A control, or a target component, that the placeholder lacks is added. A line naming a missing
// method or field fails when the prefab is loaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class PrefabFile
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Applies Resources/path.prefab, when there is one, to the placeholder made for it.</summary>
        internal static void Apply(GameObject root, string file)
        {
            if (!File.Exists(file)) return;
            int number = 0;
            foreach (var raw in File.ReadAllLines(file))
            {
                number++;
                var line = raw.Trim();
                if (line.Length == 0 || line[0] == '#') continue;
                var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    switch (parts[0])
                    {
                        case "call":
                            // A path may hold spaces ("Scroll View/..."): it runs up to the event's word.
                            int e = Array.FindIndex(parts, 2, p => System.Text.RegularExpressions.Regex.IsMatch(p, @"^(\w+\.)?on[A-Z]\w*$"));
                            int m = e < 0 ? -1 : MemberEnd(parts, e + 1);
                            if (m < 0) throw new FormatException("expected call PATH EVENT TARGET.METHOD [ARG]");
                            Call(root, string.Join(" ", parts, 1, e - 1), parts[e], string.Join(" ", parts, e + 1, m - e), m + 1 < parts.Length ? string.Join(" ", parts, m + 1, parts.Length - m - 1) : null);
                            break;
                        case "field":
                            int f = MemberEnd(parts, 1);
                            if (f < 0) throw new FormatException("expected field TARGET.FIELD PATH");
                            Field(root, string.Join(" ", parts, 1, f), string.Join(" ", parts, f + 1, parts.Length - f - 1));
                            break;
                        case "hide": Child(root, string.Join(" ", parts, 1, parts.Length - 1)).gameObject.SetActive(false); break;
                        case "add": Target(root, string.Join(" ", parts, 1, parts.Length - 1)); break;
                        case "set":
                            int v = MemberEnd(parts, 1);
                            if (v < 0 || v + 1 >= parts.Length) throw new FormatException("expected set TARGET.MEMBER VALUE");
                            Set(root, string.Join(" ", parts, 1, v), string.Join(" ", parts, v + 1, parts.Length - v - 1));
                            break;
                        case "anim":
                            // anim PATH STATE SECONDS TARGET.METHOD: the path runs up to the state and its seconds.
                            int a = Array.FindIndex(parts, 3, p => float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
                            if (a < 0 || a + 1 >= parts.Length) throw new FormatException("expected anim PATH STATE SECONDS TARGET.METHOD");
                            Anim(root, string.Join(" ", parts, 1, a - 2), parts[a - 1], float.Parse(parts[a], CultureInfo.InvariantCulture), string.Join(" ", parts, a + 1, parts.Length - a - 1));
                            break;
                        default: throw new FormatException("unknown line kind " + parts[0]);
                    }
                }
                catch (Exception e) when (e is FormatException || e is MissingMemberException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    throw new InvalidDataException(file + ":" + number + ": " + e.Message, e);
                }
            }
        }

        /// <summary>The word ending a TARGET.MEMBER whose path may hold spaces: the first from the
        /// given one that ends in Type.member.</summary>
        private static int MemberEnd(string[] parts, int from)
        {
            return from >= parts.Length ? -1 : Array.FindIndex(parts, from, p => System.Text.RegularExpressions.Regex.IsMatch(p, @"(^|[:/])\w+\.\w+$"));
        }

        private static Transform Child(GameObject root, string path)
        {
            return path == "." ? root.transform : root.transform.Find(path) ?? throw new MissingMemberException("no child " + path);
        }

        /// <summary>A component by type name (or a base type's) on the root or on childpath:, or
        /// the GameObject itself.</summary>
        private static Object Target(GameObject root, string spec)
        {
            int colon = spec.IndexOf(':');
            var go = colon < 0 ? root : Child(root, spec.Substring(0, colon)).gameObject;
            string name = colon < 0 ? spec : spec.Substring(colon + 1);
            if (name == "GameObject") return go;
            foreach (var c in go.components)
                for (var t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == name) return c;
            var type = Resources.BehaviourNamed(name) ?? EngineType(name) ?? throw new MissingMemberException("no component " + name);
            return go.AddComponent(type);
        }

        private static Type EngineType(string name)
        {
            return typeof(Object).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
        }

        private static (Object target, string member) Member(GameObject root, string spec)
        {
            int dot = spec.LastIndexOf('.');
            if (dot < 0) throw new FormatException("expected Component.member: " + spec);
            return (Target(root, spec.Substring(0, dot)), spec.Substring(dot + 1));
        }

        private static void Call(GameObject root, string path, string eventSpec, string targetSpec, string argument)
        {
            var (target, name) = Member(root, targetSpec);
            var methods = target.GetType().GetMethods(Members).Where(m => m.Name == name && m.GetParameters().Length <= 1).ToList();
            var go = Child(root, path).gameObject;
            int dot = eventSpec.IndexOf('.');
            string kind = dot < 0 ? null : eventSpec.Substring(0, dot), eventName = eventSpec.Substring(dot + 1);
            var ev = FindEvent(go, kind, eventName);
            if (ev == null)
            {
                var valueMethod = methods.FirstOrDefault(m => m.GetParameters().Length == 1);
                var controlType = kind != null ? EngineType(kind) ?? Resources.BehaviourNamed(kind)
                    : eventName == "onClick" ? typeof(UI.Button)
                    : eventName == "onEndEdit" ? typeof(UI.InputField)
                    : eventName == "onValueChanged" && argument == null && valueMethod != null ? ControlFor(valueMethod.GetParameters()[0].ParameterType) : null;
                if (controlType == null) throw new MissingMemberException("no control with " + eventSpec + " at " + path + " (name its kind: Kind." + eventName + ")");
                if (go.GetComponent(controlType) == null) go.AddComponent(controlType);
                ev = FindEvent(go, kind, eventName) ?? throw new MissingMemberException(controlType.Name + " has no " + eventName);
            }
            var value = ev.ValueType;
            var method = argument != null ? methods.FirstOrDefault(m => m.GetParameters().Length == 1)
                : methods.FirstOrDefault(m => value != null && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(value))
                  ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (method == null)
                throw new MissingMemberException(target.GetType().Name + " has no method " + name + (argument != null ? " taking an argument" : " to call from " + eventSpec));
            bool dynamic = argument == null && method.GetParameters().Length == 1;
            ev.AddPersistent(target, method, dynamic, argument == null ? null : Parse(argument, method.GetParameters()[0].ParameterType));
        }

        private static void Anim(GameObject root, string path, string state, float seconds, string targetSpec)
        {
            var (target, name) = Member(root, targetSpec);
            var method = target.GetType().GetMethods(Members).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0)
                ?? throw new MissingMemberException(target.GetType().Name + " has no method " + name);
            var go = Child(root, path).gameObject;
            (go.GetComponent<Animator>() ?? go.AddComponent<Animator>()).AddEvent(state, seconds).AddPersistent(target, method, false, null);
        }

        private static Type ControlFor(Type value)
        {
            return value == typeof(bool) ? typeof(UI.Toggle) : value == typeof(float) ? typeof(UI.Slider)
                : value == typeof(int) ? typeof(UI.Dropdown) : value == typeof(string) ? typeof(UI.InputField) : null;
        }

        private static UnityEventBase FindEvent(GameObject go, string kind, string eventName)
        {
            foreach (var c in go.components.Where(c => kind == null || c.GetType().Name == kind))
            {
                var type = c.GetType();
                var value = type.GetField(eventName, Members)?.GetValue(c) ?? type.GetProperty(eventName, Members)?.GetValue(c);
                if (value is UnityEventBase ev) return ev;
            }
            return null;
        }

        private static object Parse(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(bool)) return bool.Parse(text);
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Vector2)) { var xy = (float[])Parse(text, typeof(float[])); return new Vector2(xy[0], xy[1]); }
            var element = ElementType(type);
            if (element != null) return Collection(type, text.Split(',').Select(item => Parse(item.Trim(), element)));
            throw new ArgumentException("a fixed argument cannot be a " + type.Name);
        }

        /// <summary>The element type of an array or List type, or null for any other.</summary>
        private static Type ElementType(Type type)
        {
            return type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }

        /// <summary>An array or List of the given type holding the items.</summary>
        private static object Collection(Type type, IEnumerable<object> items)
        {
            var element = ElementType(type);
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (var item in items) list.Add(item);
            if (!type.IsArray) return list;
            var array = Array.CreateInstance(element, list.Count);
            list.CopyTo(array, 0);
            return array;
        }

        /// <summary>An instance field declared on the type or a base type, or null.</summary>
        private static FieldInfo FindField(Type type, string name)
        {
            FieldInfo field = null;
            for (var t = type; t != null && field == null; t = t.BaseType)
                field = t.GetField(name, Members | BindingFlags.DeclaredOnly);
            return field;
        }

        /// <summary>An array or List field takes several paths, split at ';' or else at spaces; any
        /// other field takes the whole rest of the line as its path.</summary>
        private static void Field(GameObject root, string spec, string rest)
        {
            var (target, name) = Member(root, spec);
            var field = FindField(target.GetType(), name);
            // An engine control keeps a serialized reference behind a property (Toggle.group registers the toggle).
            var property = field == null ? target.GetType().GetProperty(name, Members) : null;
            if (property != null && property.CanWrite) { property.SetValue(target, Reference(root, rest, property.PropertyType)); return; }
            if (field == null) throw new MissingMemberException(target.GetType().Name + " has no field " + name);
            var element = ElementType(field.FieldType);
            if (element == null)
            {
                field.SetValue(target, Reference(root, rest, field.FieldType));
                return;
            }
            var paths = rest.Split(rest.Contains(';') ? new[] { ';' } : new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            field.SetValue(target, Collection(field.FieldType, paths.Select(p => Reference(root, p.Trim(), element))));
        }

        private static void Set(GameObject root, string spec, string value)
        {
            var (target, name) = Member(root, spec);
            var property = target.GetType().GetProperty(name, Members);
            if (property != null && property.CanWrite) { property.SetValue(target, Parse(value, property.PropertyType)); return; }
            var field = FindField(target.GetType(), name) ?? throw new MissingMemberException(target.GetType().Name + " has no member " + name);
            field.SetValue(target, Parse(value, field.FieldType));
        }

        private static object Reference(GameObject root, string path, Type type)
        {
            var go = Child(root, path).gameObject;
            if (type == typeof(GameObject)) return go;
            if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type) ?? throw new MissingMemberException("no " + type.Name + " at " + path);
            throw new ArgumentException("a field of type " + type.Name + " cannot point at an object");
        }
    }
}
