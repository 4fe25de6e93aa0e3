using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;

namespace rad.ReplyAssistant.Core.Database
{
    /// <summary>
    /// An <see cref="IDatabaseTable{T}"/> over a LINQ to SQL table. Queries are handed to the
    /// table's own provider, so they run against the database of the context the table came from.
    /// </summary>
    /// <typeparam name="T">The entity type.</typeparam>
    public class DatabaseTable<T> : IDatabaseTable<T>
        where T : class
    {
        private readonly Table<T> _table;

        public DatabaseTable(Table<T> table)
        {
            _table = table;
        }

        public void Attach(T entity)
        {
            _table.Attach(entity);
        }

        public void Attach(T entity, bool asModified)
        {
            _table.Attach(entity, asModified);
        }

        public void DeleteOnSubmit(T entity)
        {
            _table.DeleteOnSubmit(entity);
        }

        public void InsertOnSubmit(T entity)
        {
            _table.InsertOnSubmit(entity);
        }

        public T GetOriginalEntityState(T entity)
        {
            return _table.GetOriginalEntityState(entity);
        }

        public Type ElementType
        {
            get { return ((IQueryable)_table).ElementType; }
        }

        public Expression Expression
        {
            get { return ((IQueryable)_table).Expression; }
        }

        public IQueryProvider Provider
        {
            get { return ((IQueryable)_table).Provider; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)_table).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
