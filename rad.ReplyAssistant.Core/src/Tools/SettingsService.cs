using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using rad.ReplyAssistant.Core.Database;
using Unity;

namespace rad.ReplyAssistant.Core.Tools
{
    /// <summary>
    /// Reads and writes named settings in the Setting table. A value goes in the typed column that
    /// fits its type: bool in Boolean, DateTime in DateTime, decimal, double and float in Decimal,
    /// the integer types in Integer and everything else, as text, in String. Rows once read are
    /// cached until ResetCache, so writes made to the table by anyone else are seen only after it.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        #region Fields

        private const string VersioningFeatureSettingName = "VersioningFeature";

        /// <summary>
        /// Cached rows by setting name; a null entry remembers that no row exists.
        /// </summary>
        private readonly Dictionary<string, Setting> _cache = new Dictionary<string, Setting>();
        private readonly object _cacheLock = new object();

        #endregion

        #region Events

        /// <summary>
        /// Raised after each SetSettingValue has been written, with the setting's name.
        /// </summary>
        public event EventHandler<SettingChangedEventArgs> SettingChanged;

        #endregion

        #region Properties

        public bool VersioningFeature
        {
            get { return GetSettingValue<bool>(VersioningFeatureSettingName); }
        }

        #endregion

        #region Methods

        public void ResetCache()
        {
            lock (_cacheLock)
            {
                _cache.Clear();
            }
        }

        /// <summary>
        /// A missing row, or an empty column for the type, gives default(T), e.g. false, null or 0.
        /// </summary>
        public T GetSettingValue<T>(string settingName)
        {
            Setting setting;
            lock (_cacheLock)
            {
                if (!_cache.TryGetValue(settingName, out setting))
                {
                    using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
                    {
                        setting = databaseContext.Settings.FirstOrDefault(s => s.Name == settingName);
                    }
                    _cache[settingName] = setting;
                }
            }
            return ReadValue<T>(setting);
        }

        public void SetSettingValue<T>(string settingName, T value)
        {
            Setting setting;
            lock (_cacheLock)
            {
                using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
                using (var transaction = databaseContext.BeginTransaction())
                {
                    setting = databaseContext.Settings.FirstOrDefault(s => s.Name == settingName);
                    if (setting == null)
                    {
                        setting = new Setting();
                        setting.Name = settingName;
                        databaseContext.Settings.InsertOnSubmit(setting);
                    }
                    WriteValue(setting, value);
                    databaseContext.SaveChanges();
                    transaction.Commit();
                }
                _cache[settingName] = setting;
            }
            // Raised outside the lock, so handlers may read settings again.
            OnSettingChanged(settingName);
        }

        protected virtual void OnSettingChanged(string settingName)
        {
            var handler = SettingChanged;
            if (handler != null)
            {
                handler(this, new SettingChangedEventArgs(settingName));
            }
        }

        private static Type ValueType<T>()
        {
            return Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        }

        private static bool IsDecimalType(Type type)
        {
            return type == typeof(decimal) || type == typeof(double) || type == typeof(float);
        }

        private static bool IsIntegerType(Type type)
        {
            return type == typeof(long) || type == typeof(int) || type == typeof(short) || type == typeof(byte);
        }

        private static T ReadValue<T>(Setting setting)
        {
            if (setting == null)
            {
                return default(T);
            }

            var type = ValueType<T>();
            object value;
            if (type == typeof(bool))
            {
                value = setting.Boolean;
            }
            else if (type == typeof(DateTime))
            {
                value = setting.DateTime;
            }
            else if (IsDecimalType(type))
            {
                value = setting.Decimal;
            }
            else if (IsIntegerType(type))
            {
                value = setting.Integer;
            }
            else
            {
                value = setting.String;
            }

            if (value == null)
            {
                return default(T);
            }
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static void WriteValue<T>(Setting setting, T value)
        {
            var type = ValueType<T>();
            object boxed = value;
            if (type == typeof(bool))
            {
                setting.Boolean = (bool?)boxed;
            }
            else if (type == typeof(DateTime))
            {
                setting.DateTime = (DateTime?)boxed;
            }
            else if (IsDecimalType(type))
            {
                setting.Decimal = boxed == null ? (decimal?)null : Convert.ToDecimal(boxed, CultureInfo.InvariantCulture);
            }
            else if (IsIntegerType(type))
            {
                setting.Integer = boxed == null ? (long?)null : Convert.ToInt64(boxed, CultureInfo.InvariantCulture);
            }
            else
            {
                setting.String = boxed == null ? null : Convert.ToString(boxed, CultureInfo.InvariantCulture);
            }
        }

        #endregion
    }
}
