/*
 * Builds a JobSetting proxy from stored Setting name/value rows and exposes it as ISetting. It
 * reuses the base class's lookup and update helpers, and FillProperties parses the two tolerances
 * into doubles.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Brimeto.Library.Data.Core;
using Brimeto.Library.DataService;
using Brimeto.FieldLink.Data;
using Brimeto.FieldLink.Data.Interface;
using System.Globalization;

namespace Brimeto.FieldLink.DataRepository
{
    /// <summary>
    /// The class has the same simple name as its base, so the base is written with its full
    /// namespace.
    /// </summary>
    public class SettingRepository<TContext> : Brimeto.Library.DataService.SettingRepository<JobSetting, Setting, TContext> where TContext : DbContext
    {
        #region Constructors

        public SettingRepository(TContext context) : base(new JobSetting(), context)
        {
            FillProperties();
        }

        #endregion

        #region IJobSettingRepository Implementation

        public ISetting JobSettings => ProxyEntity;

        protected override IEnumerable<INameValueEntity> EntitySet => Context.Set<Setting>();


        public void UpdatePropertyValue(string propertyName, string propertyValue)
        {
            UpdateSettingValue(propertyName, propertyValue);
        }

        #endregion

        private void FillProperties()
        {
            double horizontalTolerance;
            // TryParse accepts digits and a decimal point under invariant culture. "0.015" gives
            // 0.015, but "-0.5", " 0.5", "1,5" and "1e-3" all fail. On failure the proxy keeps its
            // default tolerance and nothing throws.
            if (double.TryParse(GetSettingValue("HorizontalTolerance"), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture,
                                out horizontalTolerance))
                ProxyEntity.HorizontalTolerance = horizontalTolerance;

            double verticalTolerance;
            // The vertical tolerance follows the same parse rules and fallback as the horizontal
            // one.
            if (double.TryParse(GetSettingValue("VerticalTolerance"), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture,
                                out verticalTolerance))
                ProxyEntity.VerticalTolerance = verticalTolerance;
        }
    }
}
