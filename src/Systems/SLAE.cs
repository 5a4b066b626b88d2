using System;
namespace NumericalData.Systems
{
    /// <summary>
    /// System of linear algebraic equations.
    /// </summary>
    [Serializable]
    public class SLAE
    {
        /// <summary>
        /// Both fields stay unset here; every getter below returns them as they are, so they may be
        /// null.
        /// </summary>
        internal SquareMatrix MatrixValue;
        internal Vector VectorValue;
        /// <summary>
        /// Same values as InitialMatrix and InitialVector, exposed under second names.
        /// </summary>
        public SquareMatrix m_InitialMatrix { get { return MatrixValue; } }
        public Vector m_InitialBVector { get { return VectorValue; } }
        /// <summary>
        /// Initial matrix with unknown values.
        /// </summary>
        public SquareMatrix InitialMatrix { get { return this.MatrixValue; } }
        /// <summary>
        /// Initial vector of known values.
        /// </summary>
        public Vector InitialVector { get { return this.VectorValue; } }
    }
}
