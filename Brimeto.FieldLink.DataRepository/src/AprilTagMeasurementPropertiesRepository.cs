/*
 * Presents the AprilTagMeasurement rows of an EF Core context as an enumerable collection whose
 * items can be looked up by Guid. The constructor replaces the base class's querySet with one that
 * also loads each measurement's DesignPoint and AprilTag. Every other member is a one-line
 * pass-through to the generic Repository base. These pass-throughs come in two forms: public
 * mutators ending in Internal, and explicit IDataCollection members. Iterating the repository goes
 * through base.All(), so a foreach sees exactly what All returns.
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
    /// <summary>
    /// TContext only has to be a DbContext, so the type check is loose. EF Core's
    /// Set&lt;AprilTagMeasurement&gt;() fails at runtime, not at compile time, if the context's
    /// model does not map that entity.
    /// </summary>
    public class AprilTagMeasurementPropertiesRepository<TContext> :
        Repository<AprilTagMeasurement, TContext>,
        IEnumerable<AprilTagMeasurement>,
        IDataCollection<AprilTagMeasurement>
        where TContext : DbContext
    {
        public AprilTagMeasurementPropertiesRepository(TContext context) : base(context)
        {
            // Both Include calls hang off the root with no ThenInclude. Nested navigations, such
            // as the DesignPoint's Layer, are therefore not requested by this query.
            base.querySet = Context.Set<AprilTagMeasurement>()
                .Include( x => x.DesignPoint)
                .Include( x => x.AprilTag);
        }

        #region Enumerable
        public IEnumerator<AprilTagMeasurement> GetEnumerator()
        {
            // Each call asks the base for All() again rather than caching a result. Two separate
            // foreach loops therefore make two separate calls into the base.
            return base.All().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Dataset methods
        public void AddInternal(AprilTagMeasurement aprilTagMeasurement)
        {
            base.Add(aprilTagMeasurement);
        }

        public void AddRangeInternal(IEnumerable<AprilTagMeasurement> aprilTagMeasurements)
        {
            base.AddRange(aprilTagMeasurements);
        }

        public void RemoveInternal(AprilTagMeasurement aprilTagMeasurement)
        {
            base.Remove(aprilTagMeasurement);
        }

        public void RemoveInternal(Guid id)
        {
            base.Remove(id);
        }

        public void RemoveRangeInternal(IEnumerable<AprilTagMeasurement> aprilTagMeasurements)
        {
            base.RemoveRange(aprilTagMeasurements);
        }

        public void UpdateInternal(AprilTagMeasurement aprilTagMeasurement)
        {
            base.Update(aprilTagMeasurement);
        }
        #endregion

        #region IDataCollection Objects
        /// <summary>
        /// These members are explicit implementations, so they are reachable only through an
        /// IDataCollection&lt;AprilTagMeasurement&gt; reference. Each one forwards unchanged to the
        /// base member of the same name.
        /// </summary>
        int IDataCollection<AprilTagMeasurement>.Count => base.Count;

        AprilTagMeasurement IDataCollection<AprilTagMeasurement>.this[Guid key] => base[key];

        IEnumerable<AprilTagMeasurement> IDataCollection<AprilTagMeasurement>.All()
        {
            return base.All();
        }

        bool IDataCollection<AprilTagMeasurement>.Contains(Guid id)
        {
            return base.Contains(id);
        }

        IEnumerable<AprilTagMeasurement> IDataCollection<AprilTagMeasurement>.Find(System.Linq.Expressions.Expression<Func<AprilTagMeasurement, bool>> predicate)
        {
            return base.Find(predicate);
        }

        AprilTagMeasurement IDataCollection<AprilTagMeasurement>.FindEntity(System.Linq.Expressions.Expression<Func<AprilTagMeasurement, bool>> predicate)
        {
            return base.FindEntity(predicate);
        }

        IEnumerable<Guid> IDataCollection<AprilTagMeasurement>.GetIds()
        {
            return base.GetIds();
        }

        IEnumerable<Guid> IDataCollection<AprilTagMeasurement>.GetIds(Predicate<AprilTagMeasurement> predicate)
        {
            return base.GetIds(predicate);
        }
        #endregion
    }
}
