/*
 * Groups a grid's column definitions, named parameterless actions and the typed objects they
 * operate on.
 */
using System;
using System.Collections.Generic;

namespace CydeVio
{
   public interface ICommandSet<T>
   {
      List<IManagedDataGridColumn> ColumnNames { get; set; }
      Dictionary<string, Action> Commands { get; set; }
      List<T> Objects { get; set; }
   }
}
