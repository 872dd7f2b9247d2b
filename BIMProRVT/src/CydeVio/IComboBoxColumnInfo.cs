/*
 * Describes a combo-box column's item source and the member paths used to pick stored values and
 * display text.
 */
using System.Collections;
using System.Collections.Generic;

namespace CydeVio
{
   public interface IComboBoxColumnInfo
   {
      IEnumerable ItemsSource { get; set; }
      bool IsRelational { get; }
      string SelectedValuePath { get; }
      string DisplayMemberPath { get; }

      //For dynamic filtering
      string GetDisplayValueByPreviousValues(List<object> previousValues);
   }
}
