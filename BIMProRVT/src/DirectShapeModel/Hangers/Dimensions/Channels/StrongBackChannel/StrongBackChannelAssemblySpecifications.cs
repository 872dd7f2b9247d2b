/*
 * Holds two fixed lookup tables for strong back assemblies. One pairs each rod size with a channel
 * distance. The other pairs each channel depth with a channel width and thickness. Queries convert
 * the requested value to decimal feet, compare it approximately with IsAlmostEqualTo against each
 * row in list order, and take the first match. The Length overloads throw on null and then
 * delegate to the double overloads. A missing rod size yields Length.Zero, while a missing channel
 * depth yields null.
 */
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using System.Collections.Generic;
using System.Linq;
using DirectShapeModel.Hangers.Dimensions.Channels.StrongBackChannel;


namespace DirectShapeModel.Hangers.Dimensions.Channels.StrongBackChannel
{
    /// <summary>
    /// An immutable pair, because its setters are private. It is filled only through the
    /// constructor.
    /// </summary>
    public class StrongBackAssemblylSpecification
    {
        public Length RodSize { get; private set; }

        public Length ChannelsDistance { get; private set; }

        public StrongBackAssemblylSpecification(Length rodSize, Length channelsDistance)
        {
            RodSize = rodSize;
            ChannelsDistance = channelsDistance;
        }
    }

    /// <summary>
    /// An immutable triple of depth, width and thickness. The depth is the only field used as a
    /// lookup key.
    /// </summary>
    public class StrongBackChannelSpecification
    {
        public Length ChannelDepth { get; private set; }

        public Length ChannelWidth { get; private set; }

        public Length ChannelThikness { get; private set; }

        public StrongBackChannelSpecification(Length channelDepth, Length channelWidth, Length channelThikness)
        {
            ChannelDepth = channelDepth;
            ChannelWidth = channelWidth;
            ChannelThikness = channelThikness;
        }
    }
}

namespace DirectShapeModel.Hangers.Dimensions.Channels
{
    public static class StrongBackChannelAssemblySpecifications
    {
        /// <summary>
        /// ToList builds a new list on each call in table order (3/8" up to 1 1/4"), so callers
        /// cannot change the table through it.
        /// </summary>
        public static List<Length> GetPossibleStrongBackRodSizes()
        {
            return _strongBackAssemblySpecifications.Select((specification) => { return specification.RodSize; }).ToList();
        }

        /// <summary>
        /// The diameter must be in decimal feet. For example, 0.5 / 12 ≈ 0.041667 ft matches the
        /// 1/2" row and returns 11/16". How close a value must be depends on IsAlmostEqualTo.
        /// </summary>
        public static Length GetChannalesDistance(double diameter)
        {
            var part = _strongBackAssemblySpecifications.FirstOrDefault((specification) => { return specification.RodSize[LengthUnits.DecimalFeet].IsAlmostEqualTo(diameter); });

            // If no row matches, the result is Length.Zero rather than null. A zero result
            // therefore means the rod size is not in the table.
            return part?.ChannelsDistance ?? Length.Zero;
        }

        public static Length GetChannalesDistance(Length diameter)
        {
            // A null Length throws here instead of failing inside the unit conversion.
            diameter.ThrowIfNull(nameof(diameter));
            return GetChannalesDistance(diameter[LengthUnits.DecimalFeet]);
        }

        /// <summary>
        /// Unlike the distance lookup, this returns null when no row matches. For example, 4 / 12 ≈
        /// 0.3333 ft finds the 4" row.
        /// </summary>
        public static StrongBackChannelSpecification GetChannalSpecification(double channelDepth)
        {
            return _strongBackChannelSpecifications.FirstOrDefault((specification) => { return specification.ChannelDepth[LengthUnits.DecimalFeet].IsAlmostEqualTo(channelDepth); });
        }

        public static StrongBackChannelSpecification GetChannalSpecification(Length channelDepth)
        {
            // The null check runs before the conversion to decimal feet, which would otherwise
            // dereference null.
            channelDepth.ThrowIfNull(nameof(channelDepth));
            return GetChannalSpecification(channelDepth[LengthUnits.DecimalFeet]);
        }

        /// <summary>
        /// Rod sizes are unique and ascending. Because lookups take the first match, a duplicate
        /// rod size added later in the list would never be returned.
        /// </summary>
        private static readonly List<StrongBackAssemblylSpecification> _strongBackAssemblySpecifications = new List<StrongBackAssemblylSpecification>()
        {
            new StrongBackAssemblylSpecification(new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 9/16\"", LengthUnits.FractionalFootInches)),
            new StrongBackAssemblylSpecification(new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 0 11/16\"", LengthUnits.FractionalFootInches)),
            new StrongBackAssemblylSpecification(new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 13/16\"", LengthUnits.FractionalFootInches)),
            new StrongBackAssemblylSpecification(new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 0 15/16\"", LengthUnits.FractionalFootInches)),
            new StrongBackAssemblylSpecification(new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/16\"", LengthUnits.FractionalFootInches)),
            new StrongBackAssemblylSpecification(new Length("0' 1\"", LengthUnits.FractionalFootInches), new Length("0' 1 3/8\"", LengthUnits.FractionalFootInches)),
            new StrongBackAssemblylSpecification(new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches), new Length("0' 1 5/8\"", LengthUnits.FractionalFootInches)),
        };

        /// <summary>
        /// The depth strings omit the foot part. Each width and thickness sets
        /// FractionalInchDenominator to 32, 64, 128 or 256. Depths must stay unique, because the
        /// lookup returns the first approximate match.
        /// </summary>
        private static readonly List<StrongBackChannelSpecification> _strongBackChannelSpecifications = new List<StrongBackChannelSpecification>()
        {    
            //ChannelDepth, ChannelWidth, ChannelThikness
            new StrongBackChannelSpecification(new Length("3\"", LengthUnits.FractionalFootInches), new Length("0' 1 95/256\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 256 }, new Length("0' 0 17/128\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 128 }),
            new StrongBackChannelSpecification(new Length("4\"", LengthUnits.FractionalFootInches), new Length("0' 1 37/64\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 64 }, new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 32 }),
            new StrongBackChannelSpecification(new Length("5\"", LengthUnits.FractionalFootInches), new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 32 }, new Length("0' 0 49/256\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 256 }),
            new StrongBackChannelSpecification(new Length("6\"", LengthUnits.FractionalFootInches), new Length("0' 1 59/64\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 64 }, new Length("0' 0 51/256\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 256 }),
            new StrongBackChannelSpecification(new Length("8\"", LengthUnits.FractionalFootInches), new Length("0' 2 67/256\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 256 }, new Length("0' 0 7/32\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 32 }),
            new StrongBackChannelSpecification(new Length("10\"", LengthUnits.FractionalFootInches), new Length("0' 2 77/128\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 128 }, new Length("0' 0 61/256\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 256 }),
            new StrongBackChannelSpecification(new Length("12\"", LengthUnits.FractionalFootInches), new Length("0' 2 241/256\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 256 }, new Length("0' 0 9/32\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 32 }),
            new StrongBackChannelSpecification(new Length("15\"", LengthUnits.FractionalFootInches), new Length("0' 3 51/128\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 128 }, new Length("0' 0 51/128\"", LengthUnits.FractionalFootInches){ FractionalInchDenominator = 128 }),
        };

    }
}
