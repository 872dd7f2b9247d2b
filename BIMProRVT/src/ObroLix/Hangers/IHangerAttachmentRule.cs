/*
 * Read-only hanger attachment rule settings, with lengths held as unit-aware Length values; every
 * member is a getter, so implementers decide how values are set.
 */
using BradeLia.Maths.Units;


namespace ObroLix.Hangers
{
    internal interface IHangerAttachmentRule
    {
        bool ShowAreaOfInfluence
        {
            get;
        }

        string AttachmentDescription
        {
            get;
        }

        Length AreaOfInfluenceDiameter
        {
            get;
        }

        bool RoundRodLength
        {
            get;
        }

        Length RodLengthRounding
        {
            get;
        }

        Length RodExtensionLength
        {
            get;
        }
    }
}
