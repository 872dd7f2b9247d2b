/*
 * Defines the minimal entity contract: a read-only Guid identity.
 */
using System;

namespace Brimeto.Library.Data.Core {

    public interface IDataEntity {
        Guid Id { get; }
    }
}
