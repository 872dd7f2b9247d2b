/*
 * Abstract generic base for a command set: column definitions, the objects of type T and a
 * name-to-Action command map. Objects and Commands start empty, while ColumnNames stays null until
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Concurrent;

namespace CydeVio
{
    public abstract class CommandSet<T> : ICommandSet<T>
    {
        public List<IManagedDataGridColumn> ColumnNames { get; set; }

        public List<T> Objects { get; set; } = new List<T>();

        public Dictionary<string, Action> Commands { get; set; } = new Dictionary<string, Action>();
    }
}
