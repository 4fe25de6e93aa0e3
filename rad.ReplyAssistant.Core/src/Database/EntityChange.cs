using System;

namespace rad.ReplyAssistant.Core.Database
{

    /// <summary>
    /// Records one stored entity and how it changed. Both values are set once in the constructor
    /// because the setters are private.
    /// </summary>
    public class EntityChange
    {
        private Entity _entity;
        private EntityChangeType _entityChangeType;

        /// <summary>
        /// There is no null check, so a null entity is stored as given.
        /// </summary>
        public EntityChange(Entity entity, EntityChangeType entityChangeType)
        {
            this.Entity = entity;
            this.EntityChangeType = entityChangeType;
        }

        public Entity Entity
        {
            get
            {
                try
                {
                    return _entity;
                }
                catch (Exception e)
                {
                    ExceptionHandling.NLogger.HandleException(e, this);
                    throw;
                }
            }

            private set
            {
                try
                {
                    _entity = value;
                }
                catch (Exception e)
                {
                    // The try/catch only logs the incoming value before rethrowing. A plain field
                    // assignment has no failure of its own to handle.
                    ExceptionHandling.NLogger.HandleException(e, this, value);
                    throw;
                }
            }
        }

        public EntityChangeType EntityChangeType
        {
            get
            {
                try
                {
                    return _entityChangeType;
                }
                catch (Exception e)
                {
                    ExceptionHandling.NLogger.HandleException(e, this);
                    throw;
                }
            }

            private set
            {
                try
                {
                    _entityChangeType = value;
                }
                catch (Exception e)
                {
                    ExceptionHandling.NLogger.HandleException(e, this, value);
                    throw;
                }
            }
        }
    }
}
