using System.ComponentModel;

namespace ObroLix.ProjectManagement
{
    /// <summary>
    /// FabPro object properties.
    /// </summary>
    public enum FabProObjectProperty
    {
        /// <summary>
        /// None.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Type.
        /// </summary>
        [Description("Type")]
        Type,

        /// <summary>
        /// Job name.
        /// </summary>
        [Description("Job Name")]
        JobName,

        /// <summary>
        /// Package name.
        /// </summary>
        [Description("Package Name")]
        PackageName,

        /// <summary>
        /// Spool name.
        /// </summary>
        [Description("Spool Name")]
        SpoolName,

        /// <summary>
        /// Description.
        /// </summary>
        [Description("Description")]
        Description,

        /// <summary>
        /// Material name.
        /// </summary>
        [Description("Material Name")]
        MaterialName,

        /// <summary>
        /// Size.
        /// </summary>
        [Description("Size")]
        Size,

        /// <summary>
        /// Weight.
        /// </summary>
        [Description("Weight")]
        Weight,

        /// <summary>
        /// Service name.
        /// </summary>
        [Description("Service Name")]
        ServiceName,

        /// <summary>
        /// Insulation.
        /// </summary>
        [Description("Insulation")]
        Insulation,

        /// <summary>
        /// Length.
        /// </summary>
        [Description("Length")]
        Length,

        /// <summary>
        /// End prep 1.
        /// </summary>
        [Description("End Prep 1")]
        EndPrep1,

        /// <summary>
        /// End prep 2.
        /// </summary>
        [Description("End Prep 2")]
        EndPrep2,

        /// <summary>
        /// End prep 3.
        /// </summary>
        [Description("End Prep 3")]
        EndPrep3,

        /// <summary>
        /// End prep 4.
        /// </summary>
        [Description("End Prep 4")]
        EndPrep4
    }
}
