/*
 * Holds a single lazily created sqlite-net async connection to the app's local database file and
 * exposes generic insert, update, delete and query helpers over it. The private constructor makes
 * sure the ten cached table types exist before any caller uses the connection. DeleteAllAsync
 * empties exactly those ten tables, and LogoutAsync calls it to wipe local data.
 */
using SOLVATIA.Mobile.Models.Tables;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace SOLVATIA.Mobile.Services
{
    public class SQLiteDatabaseService
    {
        private readonly SQLiteAsyncConnection connection;

        private static SQLiteDatabaseService _instance;

        public static SQLiteDatabaseService Current
        {
            get
            {
                // The instance is created on first access to Current and reused afterwards; the
                // private constructor leaves no other way to obtain one.
                if (_instance == null)
                {
                    _instance = new SQLiteDatabaseService(DatabasePath);
                }

                return _instance;
            }
        }

        /// <summary>
        /// The file lives under the platform's local application data folder, named by
        /// Constants.LocalDBName.
        /// </summary>
        public static string DatabasePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Constants.LocalDBName);

        private SQLiteDatabaseService(string dbPath)
        {
            connection = new SQLiteAsyncConnection(dbPath);

            // Each Wait blocks the first caller of Current until its table is ready. Sqlite-net
            // creates a missing table, or adds missing columns to an existing one.
            connection.CreateTableAsync<QrCodeItem>().Wait();
            connection.CreateTableAsync<Setting>().Wait();
            connection.CreateTableAsync<TaskType>().Wait();
            connection.CreateTableAsync<Brand>().Wait();
            connection.CreateTableAsync<Contact>().Wait();
            connection.CreateTableAsync<Notification>().Wait();
            connection.CreateTableAsync<PeriodicTaskPlan>().Wait();
            connection.CreateTableAsync<PeriodicTask>().Wait();
            connection.CreateTableAsync<Point>().Wait();
            connection.CreateTableAsync<Liga>().Wait();
        }

        public AsyncTableQuery<T> Table<T>() where T : new()
        {
            return connection.Table<T>();
        }

        public Task<int> InsertAsync<T>(T data) where T : new()
        {
            return connection.InsertAsync(data);
        }

        public Task<int> InsertRangeAsync<T>(IEnumerable<T> data) where T : new()
        {
            return connection.InsertAllAsync(data);
        }

        /// <summary>
        /// InsertOrReplace matches existing rows by the type's primary key.
        /// </summary>
        public Task InsertOrReplaceAsync<T>(T data) where T : new()
        {
            return connection.InsertOrReplaceAsync(data);
        }

        public Task InsertOrReplaceRangeAsync<T>(IEnumerable<T> data) where T : new()
        {
            // All items are written inside one transaction, so an exception from any item rolls
            // back the whole batch; an empty sequence commits nothing.
            return connection.RunInTransactionAsync(x =>
            {
                foreach (var item in data)
                {
                    x.InsertOrReplace(item);
                }
            });
        }

        public Task<int> UpdateAsync<T>(T data) where T : new()
        {
            return connection.UpdateAsync(data);
        }

        /// <summary>
        /// Removes the row of T whose primary key equals id.
        /// </summary>
        public Task<int> DeleteAsync<T>(string id) where T : new()
        {
            return connection.DeleteAsync<T>(id);
        }

        public Task<int> DeleteAsync<T>(T data) where T : new()
        {
            return connection.DeleteAsync(data);
        }

        public Task<int> DeleteAllAsync<T>() where T : new()
        {
            return connection.DeleteAllAsync<T>();
        }

        public async Task DeleteAllAsync()
        {
            await connection.DeleteAllAsync<Point>();
            await connection.DeleteAllAsync<PeriodicTask>();
            await connection.DeleteAllAsync<PeriodicTaskPlan>();
            await connection.DeleteAllAsync<Notification>();
            await connection.DeleteAllAsync<Contact>();
            await connection.DeleteAllAsync<Brand>();
            await connection.DeleteAllAsync<TaskType>();
            await connection.DeleteAllAsync<Setting>();
            await connection.DeleteAllAsync<QrCodeItem>();
            await connection.DeleteAllAsync<Liga>();
        }
    }
}
