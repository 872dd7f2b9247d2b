/*
 * Presents the AprilTag rows of an EF Core context as an enumerable, Guid-keyed collection. Its
 * query set pulls in each tag's measurements, the design point of each measurement, and that
 * point's layer. Mutations go through the public Internal methods and reads go through the
 * explicit IDataCollection members. Both kinds only forward to the generic Repository base, whose
 * querySet field the constructor sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.EntityFrameworkCore;

using Brimeto.FieldLink.Data;

using Brimeto.Library.Data.Core;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository
{
    public class AprilTagPropertiesRepository<TContext> :
        Repository<AprilTag, TContext>,
        IEnumerable<AprilTag>,
        IDataCollection<AprilTag>
        where TContext : DbContext
    {
        public AprilTagPropertiesRepository(TContext context) : base(context)
        {
            // Each ThenInclude extends the navigation before it, giving one path three levels
            // deep: AprilTagMeasurements, then each measurement's DesignPoint, then that point's
            // Layer.
            base.querySet = Context.Set<AprilTag>()
                .Include(x=> x.AprilTagMeasurements)
                    .ThenInclude(y => y.DesignPoint)
                        .ThenInclude(z => z.Layer);
        }

        #region Enumerable
        public IEnumerator<AprilTag> GetEnumerator()
        {
            return base.All().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator delegates to the generic one. Untyped iteration over
            // IEnumerable therefore takes the same base.All() route.
            return GetEnumerator();
        }
        #endregion

        #region Dataset methods
        /// <summary>
        /// Hands the entity straight to the base Add. This class does no validation and no
        /// duplicate check of its own.
        /// </summary>
        public void AddInternal(AprilTag aprilTag)
        {
            base.Add(aprilTag);
        }

        public void AddRangeInternal(IEnumerable<AprilTag> aprilTags)
        {
            base.AddRange(aprilTags);
        }

        public void RemoveInternal(AprilTag aprilTag)
        {
            base.Remove(aprilTag);
        }

        public void RemoveInternal(Guid id)
        {
            base.Remove(id);
        }

        public void RemoveRangeInternal(IEnumerable<AprilTag> aprilTags)
        {
            base.RemoveRange(aprilTags);
        }

        public void UpdateInternal(AprilTag aprilTag)
        {
            base.Update(aprilTag);
        }
        #endregion 

        #region IDataCollection Objects
        int IDataCollection<AprilTag>.Count => base.Count;

        /// <summary>
        /// The indexer takes a Guid key, not a position; what comes back for an unknown key is
        /// decided by the base indexer.
        /// </summary>
        AprilTag IDataCollection<AprilTag>.this[Guid key] => base[key];

        IEnumerable<AprilTag> IDataCollection<AprilTag>.All()
        {
            return base.All();
        }

        bool IDataCollection<AprilTag>.Contains(Guid id)
        {
            return base.Contains(id);
        }

        IEnumerable<AprilTag> IDataCollection<AprilTag>.Find(System.Linq.Expressions.Expression<Func<AprilTag, bool>> predicate)
        {
            return base.Find(predicate);
        }

        AprilTag IDataCollection<AprilTag>.FindEntity(System.Linq.Expressions.Expression<Func<AprilTag, bool>> predicate)
        {
            return base.FindEntity(predicate);
        }

        IEnumerable<Guid> IDataCollection<AprilTag>.GetIds()
        {
            return base.GetIds();
        }

        IEnumerable<Guid> IDataCollection<AprilTag>.GetIds(Predicate<AprilTag> predicate)
        {
            return base.GetIds(predicate);
        }
        #endregion
    }
}
