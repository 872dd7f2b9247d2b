/*
 * Abstract base that gives bill-of-material entries an integer Quantity, with equality and hashing
 * based on that count alone. Derived classes may combine these with their own fields or bypass
 * them.
 */
using System;

namespace HangerWorksPro_Revit.Settings
{
    public abstract class HangerManagerCountable
    {
        public int Quantity { get; set; }

        public HangerManagerCountable()
        {
        }

        public HangerManagerCountable(int quantity)
        {
            this.Quantity = quantity;
        }

        public override bool Equals(object obj)
        {
            // Any HangerManagerCountable subtype passes this test, so this check alone does not
            // tell entry kinds apart.
            if(!(obj is HangerManagerCountable hangerManagerCountable))
            {
                return false;
            }

            return this.Quantity.Equals(hangerManagerCountable.Quantity);
        }

        public override int GetHashCode()
        {
            // Int32 hashes to its own value, so Quantity 4 gives 437 + 4 = 441.
            return 19 * 23 + this.Quantity.GetHashCode();
        }
    }
}
