using System;

namespace rad.ReplyAssistant.Core.Database
{
    /// <summary>
    /// Объект, реализующий фиксацию результатов связанных операций с базой данных.
    /// </summary>
    public interface IDatabaseTransaction : IDisposable
    {
        /// <summary>
        /// Применить все изменения.
        /// </summary>
        void Commit();
        
        /// <summary>
        /// Откатить транзакцию.
        /// </summary>
        void Rollback();
    }
}
