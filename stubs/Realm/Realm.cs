// Stand-in for the Realm .NET package: an object store, one per RealmConfiguration.DatabasePath, kept in memory and
// written to that file (JSON, in the phone's data folder) when a write ends; a class's objects are read back from it
// when the class is first asked for.
//
// How it stands in (there is no weaver, so an object keeps its values in its own fields):
// - An added object is itself the stored ("managed") object: queries and Find return that very instance,
//   so a change made through it is seen by every later query. The hand-expanded woven models (GetValue /
//   SetValue) keep their managed values in a row that every instance of the same stored object shares.
// - Add(obj, update: true) over an existing key: the stored instance takes obj's values (list contents
//   too), then obj is the stored one (Find and All return it) and shares the row and the lists with the
//   earlier instance; at the end of each write a change made through either instance is copied to the
//   other, so earlier and later references both see current values. Add(obj, update: false) over an
//   existing key throws, as Realm does.
// - Each execution of a query (enumeration, Count, FirstOrDefault, ...) runs LINQ to objects over a
//   snapshot of the stored objects taken then, so the code may add or remove while walking an earlier result.
// - At the end of the outermost write (Write, WriteAsync, BeginWrite..Commit/Dispose, or an Add/Remove made
//   outside one) the stored properties that changed on an object with PropertyChanged listeners are raised
//   through OnPropertyChanged, as Realm notifies managed objects. Writes outside a transaction are allowed,
//   a Transaction disposed without Commit keeps its changes, and WriteAsync runs at once on the same store.
// - Removed objects are IsValid = false and IsManaged = false; objects never added are valid and unmanaged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Realms
{
    public abstract class RealmConfigurationBase
    {
        public ulong SchemaVersion { get; set; }

        /// <summary>The store's file in the phone's data folder; configurations with the same path share one store.</summary>
        public string DatabasePath { get; } = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "default.realm");
    }

    public class RealmConfiguration : RealmConfigurationBase
    {
        public delegate void MigrationCallbackDelegate(Migration migration, ulong oldSchemaVersion);

        /// <summary>Called when a store is opened with a SchemaVersion above the one its file was written with.</summary>
        public MigrationCallbackDelegate MigrationCallback { get; set; }
    }

    public class Migration
    {
        internal Migration(Realm realm)
        {
            NewRealm = realm;
        }

        public Realm NewRealm { get; }
    }

    public class Transaction : IDisposable
    {
        private Store _store;

        internal Transaction(Store store)
        {
            _store = store;
            store.Begin();
        }

        public void Commit()
        {
            Dispose();
        }

        public void Dispose()
        {
            var store = _store;
            _store = null;
            store?.End();
        }
    }

    public class Realm
    {
        private static readonly Dictionary<string, Store> Stores = new Dictionary<string, Store>();

        private readonly Store _store;

        private Realm(Store store)
        {
            _store = store;
        }

        public static Realm GetInstance(RealmConfigurationBase config = null)
        {
            config ??= new RealmConfiguration();
            Store store;
            ulong? old;
            lock (Stores)
            {
                if (!Stores.TryGetValue(config.DatabasePath, out store))
                {
                    Stores[config.DatabasePath] = store = new Store(config.DatabasePath);
                }
                old = store.Version;
                if (old == null || config.SchemaVersion > old)
                {
                    store.Version = config.SchemaVersion;
                }
            }
            var realm = new Realm(store);
            if (old != null && config.SchemaVersion > old && config is RealmConfiguration { MigrationCallback: { } callback })
            {
                realm.Write(() => callback(new Migration(realm), old.Value));
            }
            return realm;
        }

        /// <summary>Empties the store of that path and deletes its file; the next GetInstance opens it as new.</summary>
        public static void DeleteRealm(RealmConfigurationBase configuration)
        {
            Store store;
            lock (Stores)
            {
                Stores.TryGetValue(configuration.DatabasePath, out store);
            }
            store?.Clear();
            File.Delete(configuration.DatabasePath);
        }

        public IQueryable<T> All<T>() where T : RealmObject => new Query<T>(new QueryProvider<T>(_store), null);

        public T Find<T>(string primaryKey) where T : RealmObject => (T)_store.Find(typeof(T), primaryKey);

        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            Write(() => _store.Add(obj, update));
            return obj;
        }

        public void Remove(RealmObjectBase obj)
        {
            Write(() => _store.Remove(new[] { obj }));
        }

        public void RemoveAll<T>() where T : RealmObject
        {
            Write(() => _store.Remove(_store.Snapshot<T>()));
        }

        public void RemoveRange<T>(IQueryable<T> range) where T : RealmObjectBase
        {
            Write(() => _store.Remove(range.ToList()));
        }

        public Transaction BeginWrite() => new Transaction(_store);

        public void Write(Action action)
        {
            using (var transaction = BeginWrite())
            {
                action();
                transaction.Commit();
            }
        }

        public Task WriteAsync(Action<Realm> action)
        {
            try
            {
                Write(() => action(this));
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }
    }

    /// <summary>A stored object: its key, its woven values and lists, and the instances standing for it.</summary>
    internal sealed class Row
    {
        internal Store Store;
        internal object Key;
        internal bool Removed;
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        /// <summary>Set once a second instance stands for this row (Add with update over an existing key).</summary>
        internal List<WeakReference<RealmObjectBase>> Sharers;

        internal IEnumerable<RealmObjectBase> Instances()
        {
            foreach (var weak in Sharers)
            {
                if (weak.TryGetTarget(out var obj) && obj.Row == this)
                {
                    yield return obj;
                }
            }
        }
    }

    internal sealed class Store
    {
        private static readonly object NullKey = new object();

        private readonly Dictionary<Type, List<RealmObjectBase>> _objects = new Dictionary<Type, List<RealmObjectBase>>();
        private readonly Dictionary<Type, Dictionary<object, RealmObjectBase>> _byKey = new Dictionary<Type, Dictionary<object, RealmObjectBase>>();
        private readonly List<Row> _shared = new List<Row>();
        private List<(RealmObjectBase Obj, object[] Before)> _watch;
        private HashSet<RealmObjectBase> _watched;
        private int _depth;
        private readonly string _path;

        /// <summary>The file's objects by class name, until their class is first asked for.</summary>
        private readonly Dictionary<string, JArray> _saved = new Dictionary<string, JArray>();

        /// <summary>The SchemaVersion the store was last opened with; null while new.</summary>
        internal ulong? Version;

        internal Store(string path)
        {
            _path = path;
            if (File.Exists(path))
            {
                var file = JsonConvert.DeserializeObject<StoreFile>(File.ReadAllText(path), StoreFile.Settings);
                Version = file.SchemaVersion;
                _saved = file.Objects;
            }
        }

        private List<RealmObjectBase> Objects(Type type)
        {
            if (!_objects.TryGetValue(type, out var list))
            {
                _objects[type] = list = new List<RealmObjectBase>();
                _byKey[type] = new Dictionary<object, RealmObjectBase>();
                if (_saved.Remove(type.Name, out var saved))
                {
                    foreach (JObject values in saved)
                    {
                        Add(Schema.Of(type).Load(type, values), false);
                    }
                }
            }
            return list;
        }

        internal T[] Snapshot<T>()
        {
            lock (this)
            {
                return Objects(typeof(T)).Cast<T>().ToArray();
            }
        }

        internal RealmObjectBase Find(Type type, string key)
        {
            if (Schema.Of(type).Key == null)
            {
                throw new InvalidOperationException($"{type.Name} does not have a primary key.");
            }
            lock (this)
            {
                Objects(type);
                return _byKey[type].TryGetValue((object)key ?? NullKey, out var obj) ? obj : null;
            }
        }

        internal void Add(RealmObjectBase obj, bool update)
        {
            var type = obj.GetType();
            var schema = Schema.Of(type);
            lock (this)
            {
                var list = Objects(type);
                var byKey = _byKey[type];
                if (obj.IsManaged)
                {
                    if (obj.Row.Store != this)
                    {
                        throw new InvalidOperationException("The object is already managed by another realm.");
                    }
                    // An earlier instance of a stored object added again becomes the one queries return.
                    list[list.IndexOf(byKey[obj.Row.Key])] = obj;
                    byKey[obj.Row.Key] = obj;
                    return;
                }
                var key = schema.Key == null ? new object() : schema.Key.GetValue(obj) ?? NullKey;
                var captured = schema.Woven != null ? schema.Capture(obj) : null;
                if (byKey.TryGetValue(key, out var existing))
                {
                    if (!update)
                    {
                        throw new InvalidOperationException($"Attempting to create an object of type '{type.Name}' with an existing primary key value '{key}'.");
                    }
                    schema.CopyInto(obj, existing, captured);
                    obj.Row = existing.Row;
                    list[list.IndexOf(existing)] = obj;
                    if (obj.Row.Sharers == null)
                    {
                        obj.Row.Sharers = new List<WeakReference<RealmObjectBase>> { new WeakReference<RealmObjectBase>(existing) };
                        _shared.Add(obj.Row);
                    }
                    obj.Row.Sharers.Add(new WeakReference<RealmObjectBase>(obj));
                    Watch(existing);
                }
                else
                {
                    var row = new Row { Store = this, Key = key };
                    foreach (var pair in captured ?? new Dictionary<string, object>())
                    {
                        row.Values[pair.Key] = pair.Value;
                    }
                    obj.Row = row;
                    list.Add(obj);
                }
                byKey[key] = obj;
                if (obj.HasListeners || obj.Row.Sharers != null)
                {
                    Watch(obj);
                }
            }
        }

        internal void Remove(IEnumerable<RealmObjectBase> objects)
        {
            var released = new List<RealmObjectBase>();
            lock (this)
            {
                var gone = new HashSet<RealmObjectBase>(ReferenceEqualityComparer.Instance);
                foreach (var obj in objects.ToList())
                {
                    var row = obj.Row;
                    if (row == null || row.Removed || row.Store != this)
                    {
                        continue;
                    }
                    var byKey = _byKey[obj.GetType()];
                    var stored = byKey[row.Key];
                    byKey.Remove(row.Key);
                    gone.Add(stored);
                    row.Removed = true;
                    released.Add(obj);
                    released.Add(stored);
                    released.AddRange(row.Sharers != null ? row.Instances() : Enumerable.Empty<RealmObjectBase>());
                }
                foreach (var list in _objects.Values)
                {
                    list.RemoveAll(gone.Contains);
                }
            }
            foreach (var obj in released.Distinct<RealmObjectBase>(ReferenceEqualityComparer.Instance))
            {
                Schema.Of(obj.GetType()).Release(obj);
            }
        }

        internal void Clear()
        {
            List<RealmObjectBase> all;
            lock (this)
            {
                all = _objects.Values.SelectMany(list => list).ToList();
                Version = null;
                _saved.Clear();
            }
            Remove(all);
            lock (this)
            {
                _shared.Clear();
            }
        }

        /// <summary>Starts a write: remembers the stored values of the objects whose changes must be raised or shared.</summary>
        internal void Begin()
        {
            lock (this)
            {
                if (_depth++ > 0)
                {
                    return;
                }
                _watch = new List<(RealmObjectBase, object[])>();
                _watched = new HashSet<RealmObjectBase>(ReferenceEqualityComparer.Instance);
                foreach (var obj in _objects.Values.SelectMany(list => list).Where(o => o.HasListeners))
                {
                    Watch(obj);
                }
                foreach (var row in _shared.ToList())
                {
                    var instances = row.Removed ? new List<RealmObjectBase>() : row.Instances().ToList();
                    if (instances.Count < 2)
                    {
                        row.Sharers = null;
                        _shared.Remove(row);
                    }
                    instances.ForEach(Watch);
                }
            }
        }

        /// <summary>Writes the file: the objects read so far and those of the classes not yet asked for.</summary>
        private void Save()
        {
            var objects = new Dictionary<string, JArray>(_saved);
            foreach (var pair in _objects)
            {
                objects[pair.Key.Name] = JArray.FromObject(pair.Value.Select(Schema.Of(pair.Key).Capture));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(new StoreFile { SchemaVersion = Version, Objects = objects }, Formatting.Indented));
        }

        private void Watch(RealmObjectBase obj)
        {
            if (_watched != null && _watched.Add(obj))
            {
                _watch.Add((obj, Schema.Of(obj.GetType()).Read(obj)));
            }
        }

        /// <summary>Ends a write: copies changes between instances of one stored object, then raises them.</summary>
        internal void End()
        {
            List<(RealmObjectBase Obj, object[] Before)> watch;
            lock (this)
            {
                if (--_depth > 0)
                {
                    return;
                }
                watch = _watch;
                _watch = null;
                _watched = null;
                foreach (var (obj, before) in watch.Where(w => w.Obj.IsManaged && w.Obj.Row.Sharers != null))
                {
                    var schema = Schema.Of(obj.GetType());
                    var now = schema.Read(obj);
                    for (var i = 0; schema.Fields != null && i < now.Length; i++)
                    {
                        if (!Equals(now[i], before[i]))
                        {
                            foreach (var other in obj.Row.Instances().Where(o => o != obj))
                            {
                                schema.Fields[i].SetValue(other, now[i]);
                            }
                        }
                    }
                }
                Save();
            }
            foreach (var (obj, before) in watch.Where(w => w.Obj.IsValid && w.Obj.HasListeners))
            {
                var schema = Schema.Of(obj.GetType());
                var now = schema.Read(obj);
                for (var i = 0; i < now.Length; i++)
                {
                    if (!Equals(now[i], before[i]))
                    {
                        obj.Notify(schema.Names[i]);
                    }
                }
            }
        }
    }

    /// <summary>What the store's file holds: the schema version it was written with and the objects' stored values by class name.</summary>
    internal sealed class StoreFile
    {
        /// <summary>Strings stay strings and decimals exact until read as their property's type.</summary>
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal };

        public ulong? SchemaVersion;

        public Dictionary<string, JArray> Objects;
    }

    /// <summary>A query over one model type; each execution runs over a fresh snapshot of the store.</summary>
    internal sealed class Query<T> : IOrderedQueryable<T>
    {
        internal Query(IQueryProvider provider, Expression expression)
        {
            Provider = provider;
            Expression = expression ?? Expression.Constant(this);
        }

        public Type ElementType => typeof(T);

        public Expression Expression { get; }

        public IQueryProvider Provider { get; }

        public IEnumerator<T> GetEnumerator() => Provider.Execute<IEnumerable<T>>(Expression).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal sealed class QueryProvider<TRoot> : IQueryProvider
    {
        private readonly Store _store;

        internal QueryProvider(Store store)
        {
            _store = store;
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => new Query<TElement>(this, expression);

        public IQueryable CreateQuery(Expression expression) => throw new NotSupportedException();

        public TResult Execute<TResult>(Expression expression)
        {
            var snapshot = _store.Snapshot<TRoot>().AsQueryable();
            return snapshot.Provider.Execute<TResult>(new Rebind(this, snapshot).Visit(expression));
        }

        public object Execute(Expression expression) => throw new NotSupportedException();

        /// <summary>Puts the snapshot where the query's root stands.</summary>
        private sealed class Rebind : ExpressionVisitor
        {
            private readonly QueryProvider<TRoot> _provider;
            private readonly IQueryable<TRoot> _snapshot;

            internal Rebind(QueryProvider<TRoot> provider, IQueryable<TRoot> snapshot)
            {
                _provider = provider;
                _snapshot = snapshot;
            }

            protected override Expression VisitConstant(ConstantExpression node)
                => node.Value is Query<TRoot> root && root.Provider == _provider ? Expression.Constant(_snapshot, typeof(IQueryable<TRoot>)) : node;
        }
    }
}
