/*
 * Generic lookups of T within one package or a list of packages: all items, or one by id.
 */
using System.Collections.Generic;

namespace BradeLia.Interfaces
{
    internal interface IQueryableByPackage<T>
    {
        List<T> GetAll(int packageID);
        T GetOne(int packageID, int id);
    }

    internal interface IQueryableByPackages<T>
    {
        List<T> GetAll(List<int> packageIDs);
        T GetOne(List<int> packageIDs, int id);
    }
}
