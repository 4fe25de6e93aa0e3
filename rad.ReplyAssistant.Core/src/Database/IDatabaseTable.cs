using System.Linq;

namespace rad.ReplyAssistant.Core.Database
{
    /// <summary>
    /// Таблица базы данных.
    /// </summary>
    /// <typeparam name="T"> Тип данных. </typeparam>
    public interface IDatabaseTable<T> : IQueryable<T>
    {
        void Attach(T entity);
        
        /// <summary>
        /// When asModified is true, the entity is attached as changed, so the next save writes it.
        /// </summary>
        void Attach(T entity, bool asModified);
        
        void DeleteOnSubmit(T entity);
        
        void InsertOnSubmit(T entity);

        T GetOriginalEntityState(T entity);
    }
}
