// Stand-in for Plugin.Firebase.Firestore and Plugin.Firebase.Common (the members the app calls): the server's documents
// live in the JSON file Phone.ServerFile ({"Collection": {"docId": {field: value}}}), read on each operation and written
// after each change. Objects map to documents through [FirestoreProperty] (or, for a type without any, its public
// properties by name) and [FirestoreDocumentId]; timestamps are stored as ISO-8601 UTC strings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Phone;

namespace Plugin.Firebase.Common
{
    /// <summary>Marks a type that is stored as a Firestore document or map.</summary>
    public interface IFirestoreObject
    {
    }
}

namespace Plugin.Firebase.Firestore
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FirestorePropertyAttribute : Attribute
    {
        public FirestorePropertyAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FirestoreDocumentIdAttribute : Attribute
    {
    }

    public enum Source
    {
        Default,
        Server,
        Cache
    }

    public sealed class SetOptions
    {
        SetOptions()
        {
        }

        internal bool IsMerge { get; private set; }

        public static SetOptions Merge() => new SetOptions { IsMerge = true };
    }

    public sealed class FieldValue
    {
        FieldValue()
        {
        }

        internal bool IsServerTimestamp { get; private set; }

        internal long? Increment { get; private set; }

        public static FieldValue ServerTimestamp() => new FieldValue { IsServerTimestamp = true };

        public static FieldValue IntegerIncrement(long incrementValue) => new FieldValue { Increment = incrementValue };
    }

    public interface IFirebaseFirestore
    {
        IDocumentReference GetDocument(string documentPath);

        ICollectionReference GetCollection(string collectionPath);
    }

    public interface IDocumentReference
    {
        string Id { get; }

        Task SetDataAsync(object data);

        Task SetDataAsync(object data, SetOptions options);

        Task UpdateDataAsync(params (string field, object value)[] data);

        Task UpdateDataAsync(Dictionary<object, object> data);

        Task DeleteDocumentAsync();

        Task<IDocumentSnapshot<T>> GetDocumentSnapshotAsync<T>(Source source);
    }

    public interface IDocumentSnapshot<T>
    {
        T Data { get; }

        IDocumentReference Reference { get; }
    }

    public interface IQuerySnapshot<T>
    {
        IEnumerable<IDocumentSnapshot<T>> Documents { get; }
    }

    public interface IQuery
    {
        IQuery OrderBy(string field, bool descending);

        IQuery WhereGreaterThan(string field, object value);

        IQuery LimitedTo(int limit);

        Task<IQuerySnapshot<T>> GetDocumentsAsync<T>(Source source);
    }

    public interface ICollectionReference : IQuery
    {
        IDocumentReference CreateDocument();

        Task<IDocumentReference> AddDocumentAsync(object data);
    }

    public static class CrossFirebaseFirestore
    {
        public static IFirebaseFirestore Current { get; } = new FileFirestore();
    }

    sealed class FileFirestore : IFirebaseFirestore
    {
        public IDocumentReference GetDocument(string documentPath)
        {
            var slash = documentPath.LastIndexOf('/');
            // Only an empty collection or id is rejected here. The path is split at its last
            // slash, so "a/b/c" becomes document "c" in a collection keyed "a/b". Firestore
            // rejects a document path with an odd number of segments.
            if (slash <= 0 || slash == documentPath.Length - 1)
                throw new ArgumentException("A document path is \"Collection/Id\": " + documentPath);
            return new DocumentReference(documentPath.Substring(0, slash), documentPath.Substring(slash + 1));
        }

        public ICollectionReference GetCollection(string collectionPath) => new CollectionReference(collectionPath);
    }

    /// <summary>The server's JSON file, and the conversions between objects and document fields.</summary>
    static class Store
    {
        static readonly object gate = new object();

        /// <summary>Runs an operation on the server's data under the lock; writes the file back if it returns true.</summary>
        public static T Use<T>(Func<JObject, (T result, bool changed)> operation)
        {
            lock (gate)
            {
                var path = Phone.ServerFile;
                var root = new JObject();
                if (File.Exists(path))
                {
                    using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
                        root = JObject.Load(reader);
                }
                var (result, changed) = operation(root);
                if (changed)
                {
                    var folder = Path.GetDirectoryName(Path.GetFullPath(path));
                    Directory.CreateDirectory(folder);
                    File.WriteAllText(path, root.ToString(Formatting.Indented));
                }
                return result;
            }
        }

        public static Task Run(Action action)
        {
            // The action runs to its end on the calling thread, under the file lock, before the
            // task is returned. Callers get a task that has already completed or faulted, unlike
            // the plugin, whose tasks finish asynchronously.
            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        public static Task<T> Run<T>(Func<T> function)
        {
            try
            {
                return Task.FromResult(function());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        public static JObject Collection(JObject root, string collection, bool create)
        {
            if (root[collection] is JObject documents)
                return documents;
            if (!create)
                return new JObject();
            documents = new JObject();
            root[collection] = documents;
            return documents;
        }

        static readonly Random random = new Random();

        public static string NewId()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            lock (random)
                return new string(Enumerable.Range(0, 20).Select(_ => chars[random.Next(chars.Length)]).ToArray());
        }

        public static string Timestamp(DateTimeOffset time) =>
            time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture);

        public static bool TryParseTime(JToken token, out DateTimeOffset time)
        {
            time = default;
            if (token == null || token.Type != JTokenType.String)
                return false;
            var text = (string)token;
            return text.Length >= 10 && text[4] == '-' && text[7] == '-'
                && DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out time);
        }

        /// <summary>Compares two stored values of the same kind (numbers, times, strings, booleans); null if they are not comparable.</summary>
        public static int? Compare(JToken a, JToken b)
        {
            if (a == null || b == null)
                return null;
            bool IsNumber(JToken t) => t.Type == JTokenType.Integer || t.Type == JTokenType.Float;
            if (IsNumber(a) && IsNumber(b))
            {
                if (a.Type == JTokenType.Integer && b.Type == JTokenType.Integer)
                    return ((long)a).CompareTo((long)b);
                return ((double)a).CompareTo((double)b);
            }
            // Any string that parses as a date and has dashes at the fifth and eighth characters
            // is compared as a time here, even one the app stored as plain text. Firestore keeps
            // timestamps and strings as separate types and never orders a string as a time.
            if (TryParseTime(a, out var timeA) && TryParseTime(b, out var timeB))
                return timeA.CompareTo(timeB);
            if (a.Type == JTokenType.String && b.Type == JTokenType.String)
                return string.CompareOrdinal((string)a, (string)b);
            if (a.Type == JTokenType.Boolean && b.Type == JTokenType.Boolean)
                return ((bool)a).CompareTo((bool)b);
            return null;
        }

        /// <summary>The stored fields of a type: its [FirestoreProperty] properties, or its public properties if it has none.</summary>
        static List<(PropertyInfo property, string name)> Fields(Type type)
        {
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0).ToList();
            var marked = properties
                .Select(p => (property: p, attribute: p.GetCustomAttribute<FirestorePropertyAttribute>()))
                .Where(x => x.attribute != null)
                .Select(x => (x.property, x.attribute.PropertyName ?? x.property.Name)).ToList();
            if (marked.Count > 0)
                return marked;
            return properties
                .Where(p => p.CanRead && p.CanWrite && p.GetMethod.IsPublic && p.GetCustomAttribute<FirestoreDocumentIdAttribute>() == null)
                .Select(p => (p, p.Name)).ToList();
        }

        static PropertyInfo DocumentIdProperty(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => p.GetCustomAttribute<FirestoreDocumentIdAttribute>() != null);

        /// <summary>Turns a value into stored JSON; `existing` is the value stored there now (for increments).</summary>
        public static JToken Encode(object value, JToken existing)
        {
            switch (value)
            {
                case null:
                    return JValue.CreateNull();
                case FieldValue fieldValue:
                    if (fieldValue.IsServerTimestamp)
                        return new JValue(Timestamp(DateTimeOffset.UtcNow));
                    var increment = fieldValue.Increment.Value;
                    if (existing != null && existing.Type == JTokenType.Integer)
                        return new JValue((long)existing + increment);
                    if (existing != null && existing.Type == JTokenType.Float)
                        return new JValue((double)existing + increment);
                    return new JValue(increment);
                case JToken token:
                    return token.DeepClone();
                case string text:
                    return new JValue(text);
                case bool flag:
                    return new JValue(flag);
                case Enum enumValue:
                    return new JValue(enumValue.ToString());
                case DateTimeOffset time:
                    return new JValue(Timestamp(time));
                case DateTime time:
                    return new JValue(Timestamp(new DateTimeOffset(time.ToUniversalTime(), TimeSpan.Zero)));
                case float _:
                case double _:
                case decimal _:
                    return new JValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                case IDictionary dictionary:
                    var map = new JObject();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        var key = Convert.ToString(entry.Key, CultureInfo.InvariantCulture);
                        map[key] = Encode(entry.Value, (existing as JObject)?[key]);
                    }
                    return map;
                case IEnumerable list:
                    return new JArray(list.Cast<object>().Select(item => Encode(item, null)));
            }
            var type = value.GetType();
            if (type.IsPrimitive)
                return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            var fields = new JObject();
            foreach (var (property, name) in Fields(type))
                fields[name] = Encode(property.GetValue(value), (existing as JObject)?[name]);
            return fields;
        }

        public static JObject EncodeDocument(object data, JObject existing)
        {
            if (Encode(data, existing) is JObject fields)
                return fields;
            throw new ArgumentException("A document's data must be an object or a dictionary, not " + data?.GetType().Name);
        }

        /// <summary>Turns stored JSON into a value of the given type.</summary>
        public static object Decode(JToken token, Type type)
        {
            if (token == null || token.Type == JTokenType.Null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(object))
                return Natural(token);
            if (type == typeof(string))
                return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            if (type == typeof(DateTimeOffset) || type == typeof(DateTime))
            {
                if (!TryParseTime(token, out var time))
                    throw new InvalidCastException("Not a timestamp: " + token);
                return type == typeof(DateTime) ? (object)time.UtcDateTime : time;
            }
            if (type.IsEnum)
                return token.Type == JTokenType.String ? Enum.Parse(type, (string)token) : Enum.ToObject(type, (long)token);
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(((JValue)token).Value, type, CultureInfo.InvariantCulture);

            var dictionaryType = GenericInterface(type, typeof(IDictionary<,>));
            if (dictionaryType != null)
            {
                var arguments = dictionaryType.GetGenericArguments();
                var concrete = type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(arguments) : type;
                var dictionary = (IDictionary)Activator.CreateInstance(concrete);
                foreach (var field in (JObject)token)
                    dictionary[Decode(new JValue(field.Key), arguments[0])] = Decode(field.Value, arguments[1]);
                return dictionary;
            }
            if (type.IsArray)
            {
                var items = ((JArray)token).Select(item => Decode(item, type.GetElementType())).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            var listType = GenericInterface(type, typeof(IEnumerable<>));
            if (listType != null)
            {
                var itemType = listType.GetGenericArguments()[0];
                var concrete = type.IsInterface ? typeof(List<>).MakeGenericType(itemType) : type;
                var list = (IList)Activator.CreateInstance(concrete);
                foreach (var item in (JArray)token)
                    list.Add(Decode(item, itemType));
                return list;
            }

            var value = Activator.CreateInstance(type, true);
            var fields = (JObject)token;
            foreach (var (property, name) in Fields(type))
            {
                if (property.CanWrite && fields.TryGetValue(name, out var fieldValue))
                    property.SetValue(value, Decode(fieldValue, property.PropertyType));
            }
            return value;
        }

        public static T DecodeDocument<T>(string id, JObject fields)
        {
            var value = Decode(fields, typeof(T));
            var idProperty = value == null ? null : DocumentIdProperty(value.GetType());
            if (idProperty != null && idProperty.CanWrite)
                idProperty.SetValue(value, id);
            return (T)value;
        }

        static Type GenericInterface(Type type, Type definition)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
                return type;
            return type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == definition);
        }

        static object Natural(JToken token)
        {
            switch (token)
            {
                case JObject map:
                    return map.Properties().ToDictionary(p => p.Name, p => Natural(p.Value));
                case JArray array:
                    return array.Select(Natural).ToList();
                default:
                    return ((JValue)token).Value;
            }
        }

        /// <summary>Merges fields into a document, maps into maps (SetOptions.Merge).</summary>
        public static void Merge(JObject target, JObject fields)
        {
            foreach (var field in fields.Properties())
            {
                if (field.Value is JObject inner && target[field.Name] is JObject existing)
                    Merge(existing, inner);
                else
                    target[field.Name] = field.Value.DeepClone();
            }
        }
    }

    sealed class DocumentReference : IDocumentReference
    {
        readonly string collection;

        public DocumentReference(string collection, string id)
        {
            this.collection = collection;
            Id = id;
        }

        public string Id { get; }

        public Task SetDataAsync(object data) => Set(data, false);

        public Task SetDataAsync(object data, SetOptions options) => Set(data, options != null && options.IsMerge);

        Task Set(object data, bool merge) => Store.Run(() => Store.Use(root =>
        {
            var documents = Store.Collection(root, collection, true);
            var existing = documents[Id] as JObject;
            if (merge && existing != null)
                Store.Merge(existing, Store.EncodeDocument(data, existing));
            else
                documents[Id] = Store.EncodeDocument(data, null);
            return (0, true);
        }));

        public Task UpdateDataAsync(params (string field, object value)[] data) => Update(data);

        public Task UpdateDataAsync(Dictionary<object, object> data) =>
            Update(data.Select(pair => (Convert.ToString(pair.Key, CultureInfo.InvariantCulture), pair.Value)).ToArray());

        Task Update((string field, object value)[] data) => Store.Run(() => Store.Use(root =>
        {
            if (!(Store.Collection(root, collection, false)[Id] is JObject document))
                throw new InvalidOperationException("NOT_FOUND: no document to update: " + collection + "/" + Id);
            foreach (var (field, value) in data)
                document[field] = Store.Encode(value, document[field]);
            return (0, true);
        }));

        public Task DeleteDocumentAsync() => Store.Run(() => Store.Use(root =>
        {
            var documents = Store.Collection(root, collection, false);
            return (0, documents.Remove(Id));
        }));

        /// <summary>
        /// The source argument is ignored here and in Query.GetDocumentsAsync, so every read goes
        /// to the file. Firestore answers Source.Cache from its local cache only.
        /// </summary>
        public Task<IDocumentSnapshot<T>> GetDocumentSnapshotAsync<T>(Source source) => Store.Run(() => Store.Use(root =>
        {
            var document = Store.Collection(root, collection, false)[Id] as JObject;
            var data = document == null ? default : Store.DecodeDocument<T>(Id, document);
            return ((IDocumentSnapshot<T>)new DocumentSnapshot<T>(data, this), false);
        }));
    }

    sealed class DocumentSnapshot<T> : IDocumentSnapshot<T>
    {
        public DocumentSnapshot(T data, IDocumentReference reference)
        {
            Data = data;
            Reference = reference;
        }

        public T Data { get; }

        public IDocumentReference Reference { get; }
    }

    sealed class QuerySnapshot<T> : IQuerySnapshot<T>
    {
        public QuerySnapshot(List<IDocumentSnapshot<T>> documents)
        {
            Documents = documents;
        }

        public IEnumerable<IDocumentSnapshot<T>> Documents { get; }
    }

    class Query : IQuery
    {
        protected readonly string collection;
        readonly List<(string field, object value)> greaterThan;
        readonly List<(string field, bool descending)> order;
        readonly int? limit;

        public Query(string collection)
            : this(collection, new List<(string, object)>(), new List<(string, bool)>(), null)
        {
        }

        Query(string collection, List<(string, object)> greaterThan, List<(string, bool)> order, int? limit)
        {
            this.collection = collection;
            this.greaterThan = greaterThan;
            this.order = order;
            this.limit = limit;
        }

        public IQuery OrderBy(string field, bool descending) =>
            new Query(collection, greaterThan, order.Append((field, descending)).ToList(), limit);

        public IQuery WhereGreaterThan(string field, object value) =>
            new Query(collection, greaterThan.Append((field, value)).ToList(), order, limit);

        public IQuery LimitedTo(int limit) => new Query(collection, greaterThan, order, limit);

        public Task<IQuerySnapshot<T>> GetDocumentsAsync<T>(Source source) => Store.Run(() => Store.Use(root =>
        {
            var documents = Store.Collection(root, collection, false).Properties()
                .Where(d => d.Value is JObject)
                .Select(d => (id: d.Name, fields: (JObject)d.Value));
            foreach (var (field, value) in greaterThan)
            {
                var bound = Store.Encode(value, null);
                documents = documents.Where(d => Store.Compare(d.fields[field], bound) > 0);
            }
            // As on the server: an inequality's field orders the results first, then the asked order, then the id.
            var sort = greaterThan.Where(w => order.All(o => o.field != w.field)).Select(w => (w.field, descending: false))
                .Concat(order).ToList();
            documents = documents.Where(d => sort.All(s => d.fields[s.field] != null));
            var list = documents.ToList();
            list.Sort((a, b) =>
            {
                foreach (var (field, descending) in sort)
                {
                    // Two values that Compare cannot order, such as a number and a string, count
                    // as equal here and fall through to the next key. Firestore instead orders
                    // values of different types by a fixed order of types.
                    var compared = Store.Compare(a.fields[field], b.fields[field]) ?? 0;
                    if (compared != 0)
                        return descending ? -compared : compared;
                }
                // The final tie-break by id is always ascending here. Firestore gives the implicit
                // document-id order the direction of the last OrderBy, so a descending sort also
                // lists equal keys by descending id.
                return string.CompareOrdinal(a.id, b.id);
            });
            var snapshots = list.Take(limit ?? list.Count)
                .Select(d => (IDocumentSnapshot<T>)new DocumentSnapshot<T>(Store.DecodeDocument<T>(d.id, d.fields), new DocumentReference(collection, d.id)))
                .ToList();
            return ((IQuerySnapshot<T>)new QuerySnapshot<T>(snapshots), false);
        }));
    }

    sealed class CollectionReference : Query, ICollectionReference
    {
        public CollectionReference(string collection) : base(collection)
        {
        }

        public IDocumentReference CreateDocument() => new DocumentReference(collection, Store.NewId());

        public async Task<IDocumentReference> AddDocumentAsync(object data)
        {
            var document = CreateDocument();
            await document.SetDataAsync(data);
            return document;
        }
    }
}
