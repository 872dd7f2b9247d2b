/*
 * Loads stored name/value rows of type Metadata into a JobMetadata proxy and exposes that proxy as
 * IMetadata. The base constructor receives the new proxy and the context. FillProperties then
 * converts each stored string into a typed proxy property. Writes go through UpdatePropertyValue
 * to the base UpdateSettingValue.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Brimeto.Library.Data.Core;
using Brimeto.Library.DataService;
using Brimeto.FieldLink.Data;
using Brimeto.FieldLink.Data.Interface;
using System.Globalization;

namespace Brimeto.FieldLink.DataRepository
{
    public class MetadataRepository<TContext> : SettingRepository<JobMetadata, Metadata, TContext> where TContext : DbContext
    {
        #region Constructors

        public MetadataRepository(TContext context) : base(new JobMetadata(), context)
        {
            // This runs after the base constructor, so Context, EntitySet and GetSettingValue must
            // already work when it is called.
            FillProperties();
        }

        #endregion

        #region IJobSettingRepository Implementation

        public IMetadata Metadata => ProxyEntity;

        protected override IEnumerable<INameValueEntity> EntitySet => Context.Set<Metadata>();


        public void UpdatePropertyValue(string propertyName, string propertyValue)
        {
            UpdateSettingValue(propertyName, propertyValue);
        }

        #endregion

        private void FillProperties()
        {
            ProxyEntity.Version = GetSettingValue("Version");
            // DateTime.Parse and int.Parse throw when a value cannot be parsed, so a required
            // entry with bad or absent text makes construction fail. The dates are read with
            // invariant formatting; the counts use the current culture. A stored "42" becomes
            // PointsCount 42.
            ProxyEntity.CreatedDate = DateTime.Parse(GetSettingValue("CreatedDate"), DateTimeFormatInfo.InvariantInfo);
            ProxyEntity.CreatedBy = GetSettingValue("CreatedBy");
            ProxyEntity.ModifiedBy = GetSettingValue("ModifiedBy");
            ProxyEntity.PointsCount = int.Parse(GetSettingValue("PointsCount"));
            ProxyEntity.LinesCount = int.Parse(GetSettingValue("LinesCount"));
            ProxyEntity.ArcsCount = int.Parse(GetSettingValue("ArcsCount"));
            ProxyEntity.StakedPointsCount = int.Parse(GetSettingValue("StakedPointsCount"));
            ProxyEntity.SupportIndex = GetSettingValue("SupportIndex");
            var modifiedDate = GetSettingValue("ModifiedDate");

            // ModifiedDate is optional: when it is null or empty, the proxy keeps the value the
            // new JobMetadata already holds.
            if (!string.IsNullOrEmpty(modifiedDate))
                ProxyEntity.ModifiedDate = DateTime.Parse(modifiedDate, DateTimeFormatInfo.InvariantInfo); 
        }
    }
}
