// Stand-in for Unity's serialization and Resources: which fields are serialized, the field copy
// behind Instantiate, and loading the game's assets from JSON files (see DESIGN "Asset files").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Serialized fields as Unity picks them: public or [SerializeField], not static, readonly or
        // [NonSerialized], of a serializable type; base-class fields included.
        internal static FieldInfo[] Fields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(ScriptableObject)
                    && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(f => !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute))
                            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType)));
                }
                fieldCache[type] = fields = list.ToArray();
            }
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static void CopyFields(object source, object target, IDictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in Fields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
            }
        }

        // References into the copied hierarchy are remapped; arrays, lists and serializable classes are copied.
        static object CopyValue(object value, IDictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map != null && map.TryGetValue(o, out var mapped) ? mapped : o;
                case UnityEventBase e:
                    return e.Clone(map);
                case string _:
                    return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    }
                    return array;
                case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l)
                    {
                        list.Add(CopyValue(item, map, depth));
                    }
                    return list;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && type.Assembly == typeof(Object).Assembly) || depth > 10)
            {
                return type.IsValueType ? value : null;
            }
            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static void ClearCache()
        {
            foreach (var o in cache.Values)
            {
                o.destroyed = true;
            }
            cache.Clear();
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        // A registered prefab first, then src/Resources/PATH.json; a missing Sprite or AudioClip is a placeholder.
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance;
            if (Engine.prefabs.TryGetValue(path, out var prefab) && !prefab.destroyed)
            {
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : type.IsInstanceOfType(prefab) ? prefab : null;
            }
            if (!cache.TryGetValue(path, out var asset) || asset.destroyed)
            {
                asset = null;
                var file = Path.Combine(Engine.ResourcesPath, path + ".json");
                if (File.Exists(file))
                {
                    using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
                    {
                        asset = CreateAsset(doc.RootElement, Path.GetFileName(path), path);
                    }
                }
                else if (type == typeof(Sprite) || type == typeof(AudioClip))
                {
                    // This placeholder has no Unity counterpart: Unity's Resources.Load gives null
                    // when nothing is stored at the path.
                    var last = path.Substring(path.LastIndexOf('/') + 1);
                    if (last.Length > 0)
                    {
                        asset = (Object)Activator.CreateInstance(type);
                        asset.name = last;
                        cache[path] = asset;
                    }
                }
            }
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        // Every asset under the folder whose type fits, in path order.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = path.Trim('/');
            var paths = Engine.prefabs.Keys.Where(k => folder.Length == 0 || k.StartsWith(folder + "/")).ToList();
            var dir = Path.Combine(Engine.ResourcesPath, folder);
            if (Directory.Exists(dir))
            {
                foreach (var f in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories))
                {
                    var rel = Path.GetRelativePath(Engine.ResourcesPath, f).Replace('\\', '/');
                    paths.Add(rel.Substring(0, rel.Length - ".json".Length));
                }
            }
            return paths.Distinct().OrderBy(p => p, StringComparer.Ordinal)
                .Select(p => Load(p, typeof(T))).OfType<T>().ToArray();
        }

        static Type FindType(string name)
        {
            if (!types.TryGetValue(name, out var type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
                if (type == null)
                {
                    foreach (var a in Assembly.GetEntryAssembly()?.GetReferencedAssemblies() ?? new AssemblyName[0])
                    {
                        type ??= Assembly.Load(a).GetType(name);
                    }
                }
                if (type == null)
                {
                    throw new InvalidDataException("Resources: no class named '" + name + "'");
                }
                types[name] = type;
            }
            return type;
        }

        static Object CreateAsset(JsonElement json, string name, string path)
        {
            if (!json.TryGetProperty("type", out var typeName))
            {
                throw new InvalidDataException("Resources: asset '" + (path ?? name) + "' has no \"type\"");
            }
            var type = FindType(typeName.GetString());
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name ?? (json.TryGetProperty("name", out var n) ? n.GetString() : type.Name);
            if (path != null)
            {
                cache[path] = asset;
            }
            Fill(asset, json, path ?? asset.name);
            (asset as ScriptableObject)?.Wake();
            return asset;
        }

        static void Fill(object target, JsonElement json, string context)
        {
            var fields = Serializer.Fields(target.GetType());
            foreach (var p in json.EnumerateObject())
            {
                if (p.Name == "type" || (p.Name == "name" && target is Object))
                {
                    continue;
                }
                var f = fields.FirstOrDefault(x => x.Name == p.Name);
                if (f == null)
                {
                    Debug.LogWarning("Resources: " + context + ": " + target.GetType().Name + " has no serialized field '" + p.Name + "'");
                    continue;
                }
                try
                {
                    f.SetValue(target, Convert(p.Value, f.FieldType, context + "." + p.Name));
                }
                catch (Exception e) when (!(e is InvalidDataException))
                {
                    throw new InvalidDataException("Resources: " + context + "." + p.Name + ": " + e.Message, e);
                }
            }
        }

        static object Convert(JsonElement v, Type t, string context)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (t == typeof(bool))
            {
                return v.GetBoolean();
            }
            if (t.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            }
            if (t.IsPrimitive)
            {
                return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (v.ValueKind == JsonValueKind.Array && (t == typeof(Color) || t == typeof(Vector2) || t == typeof(Vector3)))
            {
                var n = v.EnumerateArray().Select(x => x.GetSingle()).Concat(new[] { 0f, 0f, 0f, 1f }.Skip(v.GetArrayLength())).ToArray();
                return t == typeof(Color) ? new Color(n[0], n[1], n[2], n[3]) : t == typeof(Vector2) ? new Vector2(n[0], n[1]) : (object)new Vector3(n[0], n[1], n[2]);
            }
            if (t.IsArray)
            {
                var items = v.EnumerateArray().Select((x, i) => Convert(x, t.GetElementType(), context + "[" + i + "]")).ToArray();
                var array = Array.CreateInstance(t.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                int i = 0;
                foreach (var x in v.EnumerateArray())
                {
                    list.Add(Convert(x, t.GetGenericArguments()[0], context + "[" + i++ + "]"));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                // A path string is a shared asset; an object with "type" is an asset of its own.
                var asset = v.ValueKind == JsonValueKind.String ? Load(v.GetString(), t) : CreateAsset(v, null, null);
                if (asset == null)
                {
                    Debug.LogWarning("Resources: " + context + " refers to a missing " + t.Name + " '" + v.GetString() + "'");
                }
                else if (!t.IsInstanceOfType(asset))
                {
                    throw new InvalidDataException("Resources: " + context + ": " + asset.GetType().Name + " is not a " + t.Name);
                }
                return asset;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                var value = Activator.CreateInstance(t, true);
                Fill(value, v, context);
                return value;
            }
            throw new InvalidDataException("Resources: " + context + ": can't read " + v.ValueKind + " as " + t.Name);
        }
    }
}
