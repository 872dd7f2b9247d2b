using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using BP.Commands.NewBradeLiaBIMHangers;
using ObroLix.HELPERS;
using Xunit;

namespace BIMPro.Tests.Commands
{
    // Every ribbon command runs behind the sign-in gate (IBIMProCommand.validate).
    public class SignInGateTests
    {
        // Select Connected does nothing but return Succeeded once validation passes, so a Failed
        // result here comes from the gate.
        [Fact]
        public void CommandRunWithoutSignInFailsAtTheGate()
        {
            var command = new RunSelectConnected();
            string message = null;

            Assert.False(command.ValidationPassed);
            Assert.Equal(Result.Failed, command.Execute(null, ref message, null));
        }

        // No command turns the login or product-access check off.
        [Fact]
        public void NoCommandOverridesTheSignInRequirement()
        {
            // Without the Windows desktop runtime some of the plug-in's types cannot load; the commands can.
            Type[] types;
            try { types = typeof(IBIMProCommand).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var commandTypes = types
                .Where(t => t.IsSubclassOf(typeof(IBIMProCommand)) && !t.IsAbstract)
                .ToList();
            Assert.NotEmpty(commandTypes);

            foreach (var type in commandTypes)
            {
                // Uninitialized, so no command code runs; the overrides return constants.
                var command = (IBIMProCommand)RuntimeHelpers.GetUninitializedObject(type);
                Assert.True(command.RequireLogin, type.FullName);
                Assert.True(command.RequireProductAccess, type.FullName);
            }
        }
    }
}
