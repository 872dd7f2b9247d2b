/*
 * Abstract supplier of an item's property list, which ItemDataSet calls lazily; the helper wraps
 * every public property of an object's runtime type as an ItemProperty_Class.
 */
using BradeLia.Data;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BradeLia.Data
{
    internal abstract class PropertyDirector
    {
        abstract internal List<ItemProperty> GetProperties(object item);

        /// <summary>
        /// The Select is deferred, so each enumeration creates new wrappers, and entries are null
        /// wherever Create failed.
        /// </summary>
        private protected IEnumerable<ItemProperty_Class> getClassProperties(object classInstance, string className, PropertySource propertySource) =>
            classInstance.GetType().GetProperties().Select(_propertyInfo =>
            {
                return ItemProperty_Class.Create(classInstance, className, _propertyInfo, propertySource);
            });
    }
}
