using LannoDor.Database.Entities;
using Newtonsoft.Json;
using SQLite;

namespace LannoDor.Database.Repositories
{
    /// <summary>
    /// The local store: entities kept as JSON rows keyed by type and id, so what was synced stays
    /// readable offline. Calls are serialised on one connection.
    /// </summary>
    public class EntityRepository
    {
        private readonly SQLiteConnection _connection;
        private readonly object _lock = new();

        public EntityRepository(ISqliteConnectionFactoryBase connectionFactory)
        {
            _connection = connectionFactory.GetConnection();
            _connection.CreateTable<EntityRow>();
        }

        public T Get<T>(object id)
        {
            lock (_lock)
            {
                var row = _connection.Find<EntityRow>(Key<T>(id));
                return row == null ? default : JsonConvert.DeserializeObject<T>(row.Json);
            }
        }

        public List<T> GetAll<T>()
        {
            var type = typeof(T).FullName;
            lock (_lock)
            {
                return _connection.Table<EntityRow>().Where(row => row.Type == type).ToList()
                    .Select(row => JsonConvert.DeserializeObject<T>(row.Json)).ToList();
            }
        }

        public void Save<T>(object id, T entity)
        {
            lock (_lock)
            {
                _connection.InsertOrReplace(new EntityRow { Key = Key<T>(id), Type = typeof(T).FullName, Json = JsonConvert.SerializeObject(entity) });
            }
        }

        public void Delete<T>(object id)
        {
            lock (_lock)
            {
                _connection.Delete<EntityRow>(Key<T>(id));
            }
        }

        /// <summary>
        /// Replaces every stored T with the given items.
        /// </summary>
        public void ReplaceAll<T>(IEnumerable<T> items, Func<T, object> id)
        {
            RunInTransaction(() =>
            {
                _connection.Execute("DELETE FROM Entities WHERE Type = ?", typeof(T).FullName);
                foreach (var item in items)
                {
                    Save(id(item), item);
                }
            });
        }

        /// <summary>
        /// What fetch answers from the service, stored in place of the stored items that stored
        /// picks; those stored items when the service can't be reached.
        /// </summary>
        public async Task<List<T>> FetchAndStore<T>(Func<Task<List<T>>> fetch, Func<T, bool> stored, Func<T, object> id)
        {
            List<T> items;
            try
            {
                items = await fetch();
            }
            catch (HttpRequestException e) when (e.StatusCode == null)
            {
                return GetAll<T>().Where(stored).ToList();
            }

            RunInTransaction(() =>
            {
                foreach (var old in GetAll<T>().Where(stored))
                    Delete<T>(id(old));
                foreach (var item in items)
                    Save(id(item), item);
            });
            return items;
        }

        /// <summary>
        /// The item fetch answers from the service, stored under id; the stored item when the
        /// service can't be reached.
        /// </summary>
        public async Task<T> FetchAndStore<T>(Func<Task<T>> fetch, Guid id)
        {
            try
            {
                var item = await fetch();
                Save(id, item);
                return item;
            }
            catch (HttpRequestException e) when (e.StatusCode == null)
            {
                return Get<T>(id);
            }
        }

        /// <summary>
        /// Runs the action as one transaction; nested calls become save points.
        /// </summary>
        public void RunInTransaction(Action action)
        {
            lock (_lock)
            {
                _connection.RunInTransaction(action);
            }
        }

        /// <summary>
        /// Deletes everything stored.
        /// </summary>
        public void Clear()
        {
            lock (_lock)
            {
                _connection.DeleteAll<EntityRow>();
            }
        }

        private static string Key<T>(object id) => $"{typeof(T).FullName}/{id}";
    }
}
