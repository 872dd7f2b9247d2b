/*
 * Base class giving each entity a Guid identity, newly generated unless a subclass supplies one.
 */
using System;

namespace Brimeto.Library.Data.Core {

    public abstract class DataEntity : IDataEntity {

        public DataEntity() {
            Id = Guid.NewGuid();
        }

        protected DataEntity(Guid id) {
            Id = id;
        }

        public Guid Id { get; protected set; }
    }
}
