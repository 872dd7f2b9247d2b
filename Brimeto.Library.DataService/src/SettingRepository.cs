using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Brimeto.Library.Data.Core;

namespace Brimeto.Library.DataService
{
    /// <summary>
    /// Shows a table of name-value rows as one typed object, ProxyEntity. Each property set on the
    /// proxy is written to the row of the same name (added when missing), so the next save stores
    /// it. Dates are written in Format.DATETIME_ISO_8601, numbers in the invariant culture.
    /// </summary>
    public abstract class SettingRepository<TProxy, TEntity, TContext>
        where TProxy : INotifyPropertyChanged
        where TEntity : class, INameValueEntity, new()
        where TContext : DbContext
    {
        protected SettingRepository(TProxy proxyEntity, TContext context)
        {
            ProxyEntity = proxyEntity;
            Context = context;
            ProxyEntity.PropertyChanged += (sender, e) =>
                UpdateSettingValue(e.PropertyName, ToText(typeof(TProxy).GetProperty(e.PropertyName).GetValue(ProxyEntity)));
        }

        public TProxy ProxyEntity { get; }

        protected TContext Context { get; }

        protected abstract IEnumerable<INameValueEntity> EntitySet { get; }

        /// <summary>
        /// Null when the row is missing.
        /// </summary>
        protected string GetSettingValue(string name)
        {
            return FindSetting(name)?.Value;
        }

        protected void UpdateSettingValue(string name, string value)
        {
            var setting = FindSetting(name);
            if (setting == null)
            {
                // A missing row with no value stays missing.
                if (value != null)
                {
                    Context.Set<TEntity>().Add(new TEntity { Name = name, Value = value });
                }
            }
            else if (setting.Value != value)
            {
                setting.Value = value;
            }
        }

        /// <summary>
        /// Rows added since the last save are not in the table yet, so the context's local rows
        /// are searched first.
        /// </summary>
        private INameValueEntity FindSetting(string name)
        {
            return Context.Set<TEntity>().Local.FirstOrDefault(s => s.Name == name)
                ?? EntitySet.FirstOrDefault(s => s.Name == name);
        }

        private static string ToText(object value)
        {
            return value switch
            {
                null => null,
                System.DateTime date => date.ToString(Format.DATETIME_ISO_8601, CultureInfo.InvariantCulture),
                System.IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString(),
            };
        }
    }
}
