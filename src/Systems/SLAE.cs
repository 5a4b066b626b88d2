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
        /// Both fields are set by the constructor; every getter below returns them as they are.
        /// </summary>
        internal SquareMatrix MatrixValue;
        internal Vector VectorValue;
        /// <summary>
        /// A vector whose length is not the matrix's size throws SLAESystemVectorDimentionException.
        /// </summary>
        public SLAE(SquareMatrix matrix, Vector vector)
        {
            if (vector.Length != matrix.RowsNumber) throw new Exceptions.SLAESystemVectorDimentionException(vector.Length);
            MatrixValue = matrix;
            VectorValue = vector;
        }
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
