/*
 * Checks that ElementDataPool options switch on exactly the property kinds their Include flags
 * name. Also checks how a built-in parameter's key is formed, and that a whole number can be
 * written to a double parameter.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using Xunit;
using Include = ObroLix.HELPERS.Creation.ElementDataPool.Include;

namespace BIMPro.Tests.ProjectManagement
{
    // Element data pools read only the kinds of properties their Include flags ask for.
    public class ElementDataPoolOptionsTests
    {
        [Fact]
        public void CombinedFlagsSwitchOnExactlyTheirOwnKinds()
        {
            // The flags combine with bitwise OR, and each Include property must reflect its own
            // bit only.
            var options = new ElementDataPool.Options(Include.Parameters | Include.FabCustomData);

            Assert.True(options.IncludeParameters);
            Assert.True(options.IncludeCustomData);
            Assert.False(options.IncludeClassProperties);
            Assert.False(options.IncludeCalculatedValueProperties);
            Assert.False(options.IncludeHangerCalculatedProperties);
        }

        [Fact]
        public void AllSwitchesOnEveryKindAndNoneSwitchesOnNothing()
        {
            var all = new ElementDataPool.Options(Include.All);
            // All must switch on every one of the five kinds, and None must switch on none of
            // them.
            Assert.True(all.IncludeParameters && all.IncludeCustomData && all.IncludeClassProperties
                && all.IncludeCalculatedValueProperties && all.IncludeHangerCalculatedProperties);

            var none = new ElementDataPool.Options(Include.None);
            Assert.False(none.IncludeParameters || none.IncludeCustomData || none.IncludeClassProperties
                || none.IncludeCalculatedValueProperties || none.IncludeHangerCalculatedProperties);
        }

        // Item data is keyed by the built-in parameter's number.
        [Fact]
        public void ABuiltInParameterIsKeyedByItsNumber()
        {
            var key = BuiltInParameter.ALL_MODEL_MARK.GetKeyDefinition();

            // The key is the enum's integer value as text, not the parameter's name.
            Assert.Equal(((int)BuiltInParameter.ALL_MODEL_MARK).ToString(), key.GetKey());
        }

        // A whole number written to a number (length) parameter is stored as that number.
        [Fact]
        public void AWholeNumberIsWrittenToANumberParameter()
        {
            // The parameter stores a double, so the int 5 has to be converted on the way in.
            var length = new Parameter(new InternalDefinition { Name = "Length" }, StorageType.Double);

            // SetParameterValue reports success with true, and the stored value reads back as 5.0.
            Assert.True(length.SetParameterValue(5));
            Assert.Equal(5.0, length.AsDouble());
        }
    }
}
