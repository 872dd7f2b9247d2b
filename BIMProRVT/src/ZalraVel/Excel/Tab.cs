using System.Collections.Generic;
using System.Linq;

namespace ZalraVel.Excel
{
   /// <summary>
   /// One worksheet: its title and its rows of cells, top to bottom.
   /// </summary>
   public class Tab
   {
      public Tab(string title, IEnumerable<IEnumerable<TabCell>> rows)
      {
         Title = title;
         Rows = rows?.Select(row => (row ?? Enumerable.Empty<TabCell>()).ToList()).ToList() ?? new List<List<TabCell>>();
      }

      public string Title { get; }
      public List<List<TabCell>> Rows { get; }
   }
}
