/*
 * Builds one MEF container over this assembly's own part catalog. The managers and coupler
 * products use it to look up exported parts.
 */
using System.ComponentModel.Composition.Hosting;

namespace DirectShapeControl.Model.Composition
{
    class Composition
    {
        internal static readonly CompositionContainer CompositionContainer;

        static Composition()
        {
            CompositionContainer = new CompositionContainer(new System.ComponentModel.Composition.Hosting.AssemblyCatalog(typeof(Composition).Assembly));
        }
    }
}
