// Stand-in for the SqlSugar ORM, which no registry here serves: only the members that this project calls,
// doing their work on PostgreSQL through Npgsql. A table is named as its entity class; its key is the
// property marked [SugarColumn(IsPrimaryKey = true)]; a property marked IsIgnore is read but never written.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Npgsql;

namespace SqlSugar
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumn : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public bool IsIgnore { get; set; }
    }

    public class SugarParameter
    {
        public SugarParameter(string name, object value) { ParameterName = name; Value = value; }
        public string ParameterName { get; }
        public object Value { get; }
    }

    public class SqlSugarClient
    {
        /// <summary>
        /// This stub takes a bare connection string; SqlSugar's own client is built from a
        /// ConnectionConfig.
        /// </summary>
        public SqlSugarClient(string connectionString) { Ado = new AdoProvider(connectionString); }

        public AdoProvider Ado { get; }

        public EntityCommand<T> Insertable<T>(T entity) => new EntityCommand<T>(Ado, entity, false);

        public EntityCommand<T> Updateable<T>(T entity) => new EntityCommand<T>(Ado, entity, true);

        public DeleteCommand<T> Deleteable<T>() => new DeleteCommand<T>(Ado);

        internal static IEnumerable<PropertyInfo> Columns(Type type) =>
            type.GetProperties().Where(p => p.GetCustomAttribute<SugarColumn>()?.IsIgnore != true);

        internal static PropertyInfo Key(Type type) =>
            Columns(type).Single(p => p.GetCustomAttribute<SugarColumn>()?.IsPrimaryKey == true);
    }

    public class AdoProvider
    {
        private readonly string connectionString;
        private NpgsqlConnection tranConnection;
        private NpgsqlTransaction tran;

        public AdoProvider(string connectionString) { this.connectionString = connectionString; }

        public DataTable GetDataTable(string sql, params object[] values) =>
            GetDataTable(sql, values.Select((v, i) => new SugarParameter("p" + i, v)).ToArray());

        public DataTable GetDataTable(string sql, params SugarParameter[] parameters) =>
            Run(sql, parameters, command =>
            {
                var table = new DataTable();
                using (var reader = command.ExecuteReader()) table.Load(reader);
                return table;
            });

        public T SqlQuerySingle<T>(string sql, params object[] values) where T : new()
        {
            var table = GetDataTable(sql, values);
            if (table.Rows.Count == 0) return default;
            var entity = new T();
            foreach (var p in typeof(T).GetProperties().Where(p => table.Columns.Contains(p.Name)))
            {
                var value = table.Rows[0][p.Name];
                p.SetValue(entity, value == DBNull.Value ? null : value);
            }
            return entity;
        }

        public int ExecuteCommand(string sql, params SugarParameter[] parameters) =>
            Run(sql, parameters, command => command.ExecuteNonQuery());

        public void BeginTran()
        {
            tranConnection = new NpgsqlConnection(connectionString);
            tranConnection.Open();
            tran = tranConnection.BeginTransaction();
        }

        public void CommitTran()
        {
            tran.Commit();
            EndTran();
        }

        public void RollbackTran()
        {
            tran?.Rollback();
            EndTran();
        }

        private void EndTran()
        {
            tranConnection?.Dispose();
            tranConnection = null;
            tran = null;
        }

        private TResult Run<TResult>(string sql, SugarParameter[] parameters, Func<NpgsqlCommand, TResult> work)
        {
            var connection = tranConnection ?? new NpgsqlConnection(connectionString);
            try
            {
                if (tranConnection == null) connection.Open();
                using var command = new NpgsqlCommand(sql, connection, tran);
                foreach (var p in parameters)
                    command.Parameters.AddWithValue(p.ParameterName.TrimStart('@'), p.Value ?? DBNull.Value);
                return work(command);
            }
            finally
            {
                if (connection != tranConnection) connection.Dispose();
            }
        }
    }

    public class EntityCommand<T>
    {
        private readonly AdoProvider ado;
        private readonly T entity;
        private readonly bool update;
        private readonly HashSet<string> ignored = new HashSet<string>();
        private bool ignoreNull;

        internal EntityCommand(AdoProvider ado, T entity, bool update)
        {
            this.ado = ado;
            this.entity = entity;
            this.update = update;
        }

        public EntityCommand<T> IgnoreColumns(bool ignoreNullColumn)
        {
            ignoreNull = ignoreNullColumn;
            return this;
        }

        public EntityCommand<T> IgnoreColumns(Expression<Func<T, object>> columns)
        {
            foreach (var member in ((NewExpression)columns.Body).Members) ignored.Add(member.Name);
            return this;
        }

        public int ExecuteCommand()
        {
            string key = SqlSugarClient.Key(typeof(T)).Name;
            var columns = SqlSugarClient.Columns(typeof(T))
                .Where(p => p.Name != key && !ignored.Contains(p.Name) && !(ignoreNull && p.GetValue(entity) == null))
                .Select(p => p.Name).ToList();
            var written = columns.Append(key).ToList();
            string sql = update
                ? $"UPDATE {typeof(T).Name} SET {string.Join(",", columns.Select(c => c + "=@" + c))} WHERE {key}=@{key}"
                : $"INSERT INTO {typeof(T).Name} ({string.Join(",", written)}) VALUES (@{string.Join(",@", written)})";
            return ado.ExecuteCommand(sql, written.Select(c => new SugarParameter(c, typeof(T).GetProperty(c).GetValue(entity))).ToArray());
        }
    }

    public class DeleteCommand<T>
    {
        private readonly AdoProvider ado;
        private object keyValue;

        internal DeleteCommand(AdoProvider ado) { this.ado = ado; }

        /// <summary>
        /// Keeps a single key value in this stub, whereas SqlSugar's In also accepts arrays of
        /// keys.
        /// </summary>
        public DeleteCommand<T> In(object key)
        {
            keyValue = key;
            return this;
        }

        public int ExecuteCommand() =>
            ado.ExecuteCommand($"DELETE FROM {typeof(T).Name} WHERE {SqlSugarClient.Key(typeof(T)).Name}=@key",
                new SugarParameter("key", keyValue));
    }
}
