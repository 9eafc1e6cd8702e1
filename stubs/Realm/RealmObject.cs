// Stand-in for the Realm .NET package: RealmObject with its change notification and woven accessors (see Realm.cs).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace Realms
{
    public abstract class RealmObjectBase : INotifyPropertyChanged
    {
        /// <summary>The stored object this instance stands for; null until added.</summary>
        internal Row Row;

        /// <summary>Woven-accessor values while the object is unmanaged (the models keep only lists here).</summary>
        private Dictionary<string, object> _local;

        protected RealmObjectBase()
        {
            // As the weaver does: each get-only IList<T> auto-property starts with a list of its own.
            foreach (var field in Schema.Of(GetType()).NewLists)
            {
                if (field.GetValue(this) == null)
                {
                    field.SetValue(this, Activator.CreateInstance(typeof(List<>).MakeGenericType(field.FieldType.GetGenericArguments())));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsManaged => Row != null && !Row.Removed;

        /// <summary>False once removed from its realm (or the realm was deleted).</summary>
        public bool IsValid => Row == null || !Row.Removed;

        internal bool HasListeners => PropertyChanged != null;

        private Dictionary<string, object> Values => IsManaged ? Row.Values : _local ??= new Dictionary<string, object>();

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void Notify(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected RealmValue GetValue(string propertyName)
        {
            Schema.Of(GetType()).Accessed[propertyName] = true;
            var values = Values;
            lock (values)
            {
                return new RealmValue(values.TryGetValue(propertyName, out var value) ? value : null);
            }
        }

        protected void SetValue(string propertyName, RealmValue val)
        {
            Schema.Of(GetType()).Accessed[propertyName] = true;
            var values = Values;
            lock (values)
            {
                values[propertyName] = val.Value;
            }
        }

        /// <summary>The primary key's setter: as in Realm, a stored object's key cannot change.</summary>
        protected void SetValueUnique(string propertyName, RealmValue val)
        {
            if (IsManaged && !Equals(GetValue(propertyName).Value, val.Value))
            {
                throw new InvalidOperationException($"Once set, the primary key of {GetType().Name} cannot be changed.");
            }
            SetValue(propertyName, val);
        }

        protected IList<T> GetListValue<T>(string propertyName)
        {
            var values = Values;
            lock (values)
            {
                if (values.TryGetValue(propertyName, out var value) && value is IList<T> list)
                {
                    return list;
                }
                values[propertyName] = list = new List<T>();
                return list;
            }
        }
    }

    public class RealmObject : RealmObjectBase
    {
    }

    /// <summary>A stored value as the woven accessors pass it.</summary>
    public struct RealmValue
    {
        internal RealmValue(object value)
        {
            Value = value;
        }

        internal object Value { get; }

        public static implicit operator RealmValue(string val) => new RealmValue(val);

        public static implicit operator RealmValue(int val) => new RealmValue(val);

        public static implicit operator RealmValue(bool val) => new RealmValue(val);

        public static implicit operator RealmValue(DateTimeOffset? val) => new RealmValue(val);

        public static explicit operator string(RealmValue val) => (string)val.Value;

        public static explicit operator int(RealmValue val) => val.Value == null ? 0 : Convert.ToInt32(val.Value);

        public static explicit operator bool(RealmValue val) => val.Value != null && Convert.ToBoolean(val.Value);

        public static explicit operator DateTimeOffset?(RealmValue val) => (DateTimeOffset?)val.Value;
    }

    /// <summary>
    /// What the store keeps of a model type. Auto-properties (not [Ignored]) are stored in their
    /// backing fields; a model without any (the hand-expanded woven form) keeps its managed values in
    /// the row through GetValue/SetValue, filled on Add from its read-write properties.
    /// </summary>
    internal sealed class Schema
    {
        private static readonly ConcurrentDictionary<Type, Schema> Cache = new ConcurrentDictionary<Type, Schema>();

        private Schema(Type type)
        {
            var props = new List<PropertyInfo>();
            for (var t = type; t != typeof(RealmObject) && t != typeof(RealmObjectBase) && t != null; t = t.BaseType)
            {
                props.AddRange(t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(p => p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(IgnoredAttribute), true)));
            }
            Key = props.FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute), true));
            var stored = props
                .Select(p => (Prop: p, Field: p.DeclaringType.GetField($"<{p.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)))
                .Where(s => s.Field != null).ToList();
            Lists = stored.Where(s => IsList(s.Field.FieldType)).Select(s => s.Field).ToArray();
            NewLists = stored.Where(s => IsList(s.Field.FieldType) && !s.Prop.CanWrite).Select(s => s.Field).ToArray();
            Stored = stored.Select(s => s.Prop).ToArray();
            if (stored.Count > 0)
            {
                stored.RemoveAll(s => IsList(s.Field.FieldType));
                Fields = stored.Select(s => s.Field).ToArray();
                Names = stored.Select(s => s.Prop.Name).ToArray();
            }
            else
            {
                Woven = Stored = props.Where(p => p.CanRead && (p.CanWrite || IsList(p.PropertyType))).ToArray();
                Names = Woven.Where(p => !IsList(p.PropertyType)).Select(p => p.Name).ToArray();
            }
        }

        internal PropertyInfo Key { get; }

        /// <summary>Names of the stored (non-list) properties, watched for change notifications.</summary>
        internal string[] Names { get; }

        /// <summary>Backing fields of Names for auto-property models; null for woven ones.</summary>
        internal FieldInfo[] Fields { get; }

        internal FieldInfo[] Lists { get; }

        internal FieldInfo[] NewLists { get; }

        /// <summary>Properties copied into the row on Add for woven models; null otherwise.</summary>
        internal PropertyInfo[] Woven { get; }

        /// <summary>The properties the store's file keeps, lists included.</summary>
        internal PropertyInfo[] Stored { get; }

        /// <summary>Names the woven accessors have used: the stored ones.</summary>
        internal ConcurrentDictionary<string, bool> Accessed { get; } = new ConcurrentDictionary<string, bool>();

        internal static Schema Of(Type type) => Cache.GetOrAdd(type, t => new Schema(t));

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>);

        internal object[] Read(RealmObjectBase obj)
        {
            if (Fields != null)
            {
                return Array.ConvertAll(Fields, f => f.GetValue(obj));
            }
            var values = obj.Row.Values;
            lock (values)
            {
                return Array.ConvertAll(Names, n => values.TryGetValue(n, out var v) ? v : null);
            }
        }

        /// <summary>Reads the stored properties: a woven model's while it is still unmanaged, any stored object's for the store's file.</summary>
        internal Dictionary<string, object> Capture(RealmObjectBase obj) => Stored.ToDictionary(p => p.Name, p => p.GetValue(obj));

        /// <summary>A new unmanaged object with the values the store's file kept; lists are filled in place.</summary>
        internal RealmObjectBase Load(Type type, JObject values)
        {
            var obj = (RealmObjectBase)Activator.CreateInstance(type);
            foreach (var prop in Stored.Where(p => values.ContainsKey(p.Name)))
            {
                var value = values[prop.Name].ToObject(prop.PropertyType);
                if (IsList(prop.PropertyType))
                {
                    Refill((IList)prop.GetValue(obj), (IList)value);
                }
                else
                {
                    prop.SetValue(obj, value);
                }
            }
            return obj;
        }

        /// <summary>Gives the stored instance the values of the one added over it; lists keep their identity.</summary>
        internal void CopyInto(RealmObjectBase from, RealmObjectBase to, Dictionary<string, object> captured)
        {
            if (captured != null)
            {
                lock (to.Row.Values)
                {
                    foreach (var pair in captured)
                    {
                        if (pair.Value is IList source && to.Row.Values.TryGetValue(pair.Key, out var old) && old is IList target)
                        {
                            Refill(target, source);
                        }
                        else
                        {
                            to.Row.Values[pair.Key] = pair.Value;
                        }
                    }
                }
                return;
            }
            foreach (var field in Fields)
            {
                field.SetValue(to, field.GetValue(from));
            }
            foreach (var field in Lists)
            {
                if (field.GetValue(to) is IList target && field.GetValue(from) is IList source)
                {
                    Refill(target, source);
                    field.SetValue(from, target);
                }
            }
        }

        private static void Refill(IList target, IList source)
        {
            var items = source.Cast<object>().ToList();
            target.Clear();
            items.ForEach(item => target.Add(item));
        }

        /// <summary>After removal a woven model reads its own fields again: give them the stored values.</summary>
        internal void Release(RealmObjectBase obj)
        {
            if (Woven == null)
            {
                return;
            }
            Dictionary<string, object> values;
            lock (obj.Row.Values)
            {
                values = new Dictionary<string, object>(obj.Row.Values);
            }
            foreach (var prop in Woven.Where(p => p.CanWrite && Accessed.ContainsKey(p.Name) && values.ContainsKey(p.Name)))
            {
                prop.SetValue(obj, values[prop.Name]);
            }
        }
    }
}
