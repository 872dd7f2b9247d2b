/*
 * Supplies the unique ids of the enabled levels as strings.
 */
using System.Collections.Generic;

namespace MelleVik.MepSystems
{
   public interface IProjectSettings
   {
      List<string> EnabledLevelUniqueIds();
   }
}
