using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace NumericalData.SolvationMethods
{
    using NumericalData.Systems;
    using NumericalData.Exceptions;
    using NumericalData.SolverClosures;
    using SolvationMethods.Async;
    using Attributes;

    /// <summary>
    /// Solves system of linear algebraic equations with help of Yakobi's method.
    /// </summary>
    [Serializable]
    [SolvationMethodAnalysisWorkName("Implicit Yakobi Method")]
    public class YakobiImplicitMethod : TraceableIterationMethod, IAsyncSolvable<DiagnosticsAnswer>
    {
        public YakobiImplicitMethod() : base() { }

        public override Answer Solve(SLAE system, double accuracy, bool startIsZero, int maxIterations)
        {
            var tuple = CalculateBMatrixAndBVectorWithYakobiMethod(system);
            return CreateAnswer(system, Iterate(accuracy, startIsZero, maxIterations, tuple.Item1, tuple.Item2), accuracy);
        }

        /// <summary>
        /// Receives system of linear algebraic equations, returns matrix, required for yakobi method and vector.
        /// </summary>
        /// <param name="sys">System of linear algebraic equation.</param>
        /// <returns>SquareMatrix, Vector.</returns>
        internal static Tuple<SquareMatrix, Vector> CalculateBMatrixAndBVectorWithYakobiMethod(SLAE sys)
        {
            // Chooses, for each row, a column holding its largest element by absolute value;
            // columns already taken are not offered again.
            var distributionList = GetRowColumnDistributionList(sys.InitialMatrix, new SolverFunctions.MaxColumnIndexSelector());
            var tuple = GetUnsortedBMatrixAndBVectorUsingDistributionList(sys.InitialMatrix, sys.InitialVector, distributionList);

            // The rows must be reordered first, because the rate check and the sign flip apply to
            // the final row order.
            SortRowsUsingDistributionList(tuple.Item1, tuple.Item2, distributionList);
            // A rate above 1 rejects the system as unsolvable by this method; a value of exactly 1
            // is still accepted.
            if (Rates.MRate(tuple.Item1) > 1) {
                throw new SLAEInitialMatrixCantBeSolvedException();
            }
            // Negation is done in place on the matrix inside the returned tuple.
            SquareMatrix.op_AtMultiply(tuple.Item1, -1d);
            return tuple;
        }

        /// <summary>
        /// Receives initial matrix, returns list of row indexes and max absolute value indexes.
        /// </summary>
        /// <param name="matrix">Initial matrix.</param>
        /// <param name="searchMethod">Search method of index of maximum matrix's element by absolute value return within a range (second integer parameter).</param>
        /// <returns>List of tuples with indexes</returns>
        internal static List<Tuple<int, int>> GetRowColumnDistributionList(SquareMatrix matrix, FSharpFunc<Vector, FSharpFunc<List<int>, FSharpFunc<List<Tuple<int, int>>, int>>> searchMethod)
        {
            // Candidate columns 0..n-1; each chosen column is removed so no two rows get the same
            // column.
            List<int> list = new List<int>(Enumerable.Range(0, matrix.ColumnsNumber));
            List<Tuple<int, int>> distributionList = new List<Tuple<int, int>>();
            for (int i = 0; i < matrix.RowsNumber; i++)
            {
                int maxIndex = FSharpFunc<Vector, List<int>>.InvokeFast(searchMethod, matrix.GetRowVector(i), list, distributionList);

                // A zero maximum means every candidate in that row is zero, so the row cannot be
                // used as a pivot.
                if (matrix.GetRowVector(i)[maxIndex] == 0) throw new SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException(i, maxIndex);

                distributionList.Add(new Tuple<int, int>(i, maxIndex));
                // The removal result is ignored; the selector is expected to return an index still
                // in the list.
                list.Remove(maxIndex);
            }
            return distributionList;
        }

        /// <summary>
        /// Returns part 1 as unsorted B's matrix and part 2 as unsorted B's vector.
        /// </summary>
        /// <param name="matrix">Initial matrix.</param>
        /// <param name="b">Initial vector.</param>
        /// <param name="distributionList">Rows and its maximums indexes</param>
        internal static Tuple<SquareMatrix, Vector> GetUnsortedBMatrixAndBVectorUsingDistributionList(SquareMatrix matrix, Vector b, List<Tuple<int, int>> distributionList)
        {
            // The input vector is cloned so the caller's vector is not changed; the sequence below
            // writes into the copy.
            Vector bVector = b.Clone();

            double[][] bMatrixM = SeqModule.ToArray<double[]>(new SolverFunctions.PivotRowSequence(matrix, distributionList, bVector, 0, 0, null, null, null, 0, null));

            return new Tuple<SquareMatrix, Vector>(new SquareMatrix(bMatrixM), bVector);
        }

        /// <summary>
        /// Sorts BMM, BMV, and DL.
        /// </summary>
        /// <param name="matrix">Unsorted BMM in.</param>
        /// <param name="b">Unsorted BMV in.</param>
        /// <param name="distributionList">Distribution List for rows (returns sorted).</param>
        internal static void SortRowsUsingDistributionList(SquareMatrix matrix, Vector b, List<Tuple<int, int>> distributionList)
        {
            // Orders the entries by chosen column, so row i should end up holding the row whose
            // pivot sits in column i.
            List<Tuple<int, int>> sortedDL = distributionList.OrderBy(item => item.Item2).ToList();
            int count = sortedDL.Count;
            for (int i = 0; i < count; i++)
            {
                // The head is always taken and then removed, so each pass sees the next entry in
                // column order.
                Tuple<int, int> tempTuple = sortedDL[0];
                int column = tempTuple.Item2;
                int row = tempTuple.Item1;
                // A swap is made only when the row is not already in place and lies below position
                // i.
                if (row != column && row > i)
                {
                    b.ReplaceElements(row, column);
                    matrix.ReplaceRows(row, column);
                    // After the swap, the entry of the row that was at position column (its Item1)
                    // is redirected to position row, where its contents now sit.
                    int pos = sortedDL.FindIndex((item) => item.Item1 == column);
                    sortedDL[pos] = new Tuple<int, int>(row, sortedDL[pos].Item2);
                }
                sortedDL.RemoveAt(0);
            }
            // Writes the sorted matrix out on every call.
            matrix.Print();
        }

        public FSharpFunc<SLAE, FSharpFunc<double, FSharpFunc<bool, FSharpFunc<int, FSharpFunc<Action<DiagnosticsAnswer>, FSharpFunc<Action<Exception>, FSharpFunc<Action<OperationCanceledException>, CancellationTokenSource>>>>>>> AsyncSolve
        {
            // Curried form of the explicit interface method, for F#-style partial application.
            get { return new SolverFunctions.YakobiAsyncSolveCurried(this); }
        }

        CancellationTokenSource IAsyncSolvable<DiagnosticsAnswer>.AsyncSolve(SLAE system, double accur, bool startIsZero, int maxIterations, Action<DiagnosticsAnswer> asyncSuccess, Action<Exception> asyncFail, Action<OperationCanceledException> asyncCancel)
        {
            // The closure captures all arguments except the iteration limit, which is passed as
            // the async input.
            FSharpFunc<int, DiagnosticsAnswer> traceSolve = new SolverFunctions.TraceSolveClosure(system, accur, startIsZero, this);
            return AsyncSolveFactory.Generate(traceSolve, maxIterations, asyncSuccess, asyncFail, asyncCancel);
        }
    }
}
