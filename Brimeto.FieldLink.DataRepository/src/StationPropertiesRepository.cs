/*
 * Stores and reads Station entities through the generic Repository base and exposes the same
 * operations as IDataCollection<Station>. The constructor replaces querySet with a query that
 * eager-loads each station's Layer and MeasuredPoints, along with each measured point's
 * DesignPoint. The public *Internal methods and the explicit interface members only forward to
 * base members of the same name.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Brimeto.FieldLink.Data;
using Brimeto.Library.Data.Core;
using Brimeto.Library.DataService;

namespace Brimeto.FieldLink.DataRepository
{
    public class StationPropertiesRepository<TContext> : Repository<Station, TContext>, IDataCollection<Station> where TContext : DbContext
    {
        public StationPropertiesRepository(TContext context) : base(context)
        {
            // Include and ThenInclude make queries built on querySet fetch the related rows along
            // with the stations, so callers can read Layer and each measured point's DesignPoint
            // without loading them separately.
            querySet = Context.Set<Station>()
                .Include(x => x.Layer)
                .Include(x => x.MeasuredPoints)
                .ThenInclude(x => x.DesignPoint);
        }

        public IEnumerator<Station> GetEnumerator()
        {
            // Each enumeration calls All() again instead of reusing an earlier result.
            return All().GetEnumerator(); ;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void AddInternal(Station station)
        {
            Add(station);
        }

        public void RemoveInternal(Station station)
        {
            Remove(station);
        }

        public void RemoveInternal(Guid id)
        {
            Remove(id);
        }

        public void UpdateInternal(Station station)
        {
            Update(station);
        }

        int IDataCollection<Station>.Count => Count;
        Station IDataCollection<Station>.this[Guid key] => this[key];
        IEnumerable<Station> IDataCollection<Station>.All() => All();
        bool IDataCollection<Station>.Contains(Guid id) => Contains(id);
        IEnumerable<Station> IDataCollection<Station>.Find(Expression<Func<Station, bool>> predicate) => Find(predicate);
        Station IDataCollection<Station>.FindEntity(Expression<Func<Station, bool>> predicate) => FindEntity(predicate);
        IEnumerable<Guid> IDataCollection<Station>.GetIds() => GetIds();
        IEnumerable<Guid> IDataCollection<Station>.GetIds(Predicate<Station> predicate) => GetIds(predicate);
    }
}
