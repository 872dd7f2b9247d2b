/*
 * Integer codes for end types, numbered from None at 0 to Face at 3.
 */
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
