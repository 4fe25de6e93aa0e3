using System.Data.Linq.Mapping;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Tools;

namespace rad.ReplyAssistant.Core.Extensions
{
    /// <summary>
    /// Holds the extensions to the entities.
    /// </summary>
    public static class EntityExtensions
    {
        /// <summary>
        /// Clones the current entity.
        /// </summary>
        /// <typeparam name="T">The type of the entity.</typeparam>
        /// <param name="entity">The entity.</param>
        /// <returns>A new entity that is a clone of the old entity.</returns>
        public static T Clone<T>(this T entity) where T : Entity, new()
        {
            // The new() constraint lets the clone be created without knowing the concrete entity
            // type.
            var newEntity = new T();
            // Only public instance properties marked Column or Association are copied; any other
            // property keeps the new entity's default.
            List<PropertyInfo> propertiesToSync = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetCustomAttributes(typeof(ColumnAttribute), false).Length > 0 ||
                            p.GetCustomAttributes(typeof(AssociationAttribute), false).Length > 0).ToList();

            // Apply all property values!
            foreach (PropertyInfo property in propertiesToSync)
            {
                object propertyValue = property.GetValue(entity, null);
                property.SetValue(newEntity, propertyValue, null);
            }
            return newEntity;
        }

        /// <summary>
        /// Applies all properties to itself as another entity.
        /// </summary>
        /// <typeparam name="T">The type of the entity.</typeparam>
        /// <param name="entity">The entity.</param>
        /// <param name="toEntity">The entity to apply the properties to.</param>
        public static void ApplyPropertyValuesTo<T>(this T entity, T toEntity) where T : Entity
        {
            // Same filter as Clone; keep the two in step or cloning and applying will copy
            // different property sets.
            List<PropertyInfo> propertiesToSync = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetCustomAttributes(typeof(ColumnAttribute), false).Length > 0 ||
                            p.GetCustomAttributes(typeof(AssociationAttribute), false).Length > 0).ToList();

            // Apply all property values!
            foreach (PropertyInfo property in propertiesToSync)
            {
                // Every mapped property of toEntity is overwritten, primary key columns included,
                // through its public setter.
                object propertyValue = property.GetValue(entity, null);
                property.SetValue(toEntity, propertyValue, null);
            }
        }
    }
}
