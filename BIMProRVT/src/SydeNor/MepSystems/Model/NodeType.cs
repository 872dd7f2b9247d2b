/*
 * Node roles: normal, branch, tap branch or termination, with Normal as the default value.
 */
namespace SydeNor.MepSystems.Model
{
   public enum NodeType
   {
      Normal,
      Branch,
      TapBranch,
      Termination
   }
}
