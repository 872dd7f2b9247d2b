using System;

namespace BradeLia.Revit.VectorMath
{
    /// <summary>
    /// Coordinate holder whose components may each be null, so consumers must check every axis
    /// separately before using it.
    /// </summary>
    public class GenericCoordinate : global::Elements.IGenericCoordinate
    {
        #region Properties 

        /// <summary>
        /// The X value
        /// </summary>
        public Nullable<double> X { get; set; }

        /// <summary>
        /// The Y value
        /// </summary>
        public Nullable<double> Y { get; set; }

        /// <summary>
        /// The Z value
        /// </summary>
        public Nullable<double> Z { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a default instance of GenericCoordinate
        /// </summary>
        public GenericCoordinate() { }

        #endregion

    }
}
