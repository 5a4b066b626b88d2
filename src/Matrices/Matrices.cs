using System;
using System.Linq;

namespace NumericalData
{
    /// <summary>
    /// Vector of real components.
    /// </summary>
    [Serializable]
    public class Vector
    {
        internal double[] Values;
        public Vector(double[] values) { Values = values; }

        public int Length { get { return this.Values.Length; } }

        public double this[int index]
        {
            get { return this.Values[index]; }
            set { this.Values[index] = value; }
        }

        public Vector Clone() { return new Vector((double[])this.Values.Clone()); }

        /// <summary>
        /// Swaps two components in place.
        /// </summary>
        public void ReplaceElements(int first, int second)
        {
            var temp = Values[first];
            Values[first] = Values[second];
            Values[second] = temp;
        }

        /// <summary>
        /// Returns the vector as a matrix of one column.
        /// </summary>
        public Matrix ToMatrix() { return new Matrix(Values.Select(value => new[] { value }).ToArray()); }

        public static Vector operator -(Vector left, Vector right) { return new Vector(left.Values.Zip(right.Values, (l, r) => l - r).ToArray()); }
        public static Vector operator +(Vector left, Vector right) { return new Vector(left.Values.Zip(right.Values, (l, r) => l + r).ToArray()); }
        public static Vector operator *(double factor, Vector vector) { return new Vector(vector.Values.Select(value => factor * value).ToArray()); }
    }

    /// <summary>
    /// Matrix of real elements, stored by rows.
    /// </summary>
    [Serializable]
    public class Matrix
    {
        internal double[][] Rows;
        public Matrix(double[][] rows) { Rows = rows; }

        public int RowsNumber { get { return this.Rows.Length; } }
        public int ColumnsNumber { get { return this.Rows.Length == 0 ? 0 : this.Rows[0].Length; } }

        /// <summary>
        /// Returns a copy of the row.
        /// </summary>
        public Vector GetRowVector(int row) { return new Vector((double[])Rows[row].Clone()); }

        /// <summary>
        /// Returns the first column of a one-column matrix as a vector.
        /// </summary>
        public Vector ToVector() { return new Vector(Rows.Select(row => row[0]).ToArray()); }

        /// <summary>
        /// Swaps two rows in place.
        /// </summary>
        public void ReplaceRows(int first, int second)
        {
            var temp = Rows[first];
            Rows[first] = Rows[second];
            Rows[second] = temp;
        }

        public void Print()
        {
            foreach (var row in Rows)
                Console.WriteLine(string.Join("\t", row));
        }

        public static Matrix operator *(Matrix left, Matrix right)
        {
            return new Matrix(left.Rows.Select(row =>
                Enumerable.Range(0, right.ColumnsNumber).Select(column => row.Select((value, k) => value * right.Rows[k][column]).Sum()).ToArray()).ToArray());
        }

        public static Matrix operator *(double factor, Matrix matrix)
        {
            return new Matrix(matrix.Rows.Select(row => row.Select(value => factor * value).ToArray()).ToArray());
        }

        public static Matrix operator -(Matrix left, Matrix right)
        {
            return new Matrix(left.Rows.Zip(right.Rows, (l, r) => l.Zip(r, (a, b) => a - b).ToArray()).ToArray());
        }
    }

    /// <summary>
    /// Matrix with as many rows as columns.
    /// </summary>
    [Serializable]
    public class SquareMatrix : Matrix
    {
        public SquareMatrix(double[][] rows) : base(rows) { }

        /// <summary>
        /// Multiplies every element of the matrix by the factor in place.
        /// </summary>
        public static void op_AtMultiply(SquareMatrix matrix, double factor)
        {
            foreach (var row in matrix.Rows)
                for (int j = 0; j < row.Length; j++)
                    row[j] *= factor;
        }
    }

    /// <summary>
    /// Norms of matrices and vectors.
    /// </summary>
    public static class Rates
    {
        /// <summary>
        /// Square root of the sum of squares of all elements.
        /// </summary>
        public static double FrobeniusRate(Matrix matrix) { return Math.Sqrt(matrix.Rows.Sum(row => row.Sum(value => value * value))); }
        public static double FrobeniusRate(Vector vector) { return Math.Sqrt(vector.Values.Sum(value => value * value)); }

        /// <summary>
        /// Largest sum of absolute values over the rows.
        /// </summary>
        public static double MRate(Matrix matrix) { return matrix.Rows.Max(row => row.Sum(value => Math.Abs(value))); }
    }

    /// <summary>
    /// Generators of special matrices of type T (SquareMatrix or Matrix).
    /// </summary>
    public static class MatrixGenerators<T> where T : Matrix
    {
        public static T IdentityMatrix(int size)
        {
            var rows = Enumerable.Range(0, size).Select(i => Enumerable.Range(0, size).Select(j => i == j ? 1d : 0d).ToArray()).ToArray();
            return (T)(Matrix)new SquareMatrix(rows);
        }
    }
}
