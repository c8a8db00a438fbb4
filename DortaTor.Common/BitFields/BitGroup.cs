/*
 * Concrete composite bit field that adds nothing to CompositeBitField; it groups child fields into
 * one vector.
 */
#region Using Directives


#endregion

namespace DortaTor.Common.BitFields
{
    public class BitGroup : CompositeBitField
    {
        public BitGroup(string name, string description, int length)
            : base(name, description, length)
        {
            return;
        }
    }
}
