/*
 * End-type ids 0 to 3, held in static fields rather than const.
 */
#pragma warning disable 1591

namespace BradeLia.Common.Constants
{
  public static class EndTypeIds
  {
    public static int None = 0;

    public static int Center = 1;

    public static int End = 2;

    public static int Face = 3;
  }
}

#pragma warning restore 1591
