/*
 * Shape choices; ANY and None sit beside the concrete round and rectangle.
 */
namespace Galrinix
{
   public enum MepSystemShape
   {
      ROUND,
      RECTANGLE,
      ANY,
      None
   }
}
