using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using NumericalData.SolvationMethods;
using NumericalData.SolvationMethods.Async;
using NumericalData.Systems;

namespace NumericalData.SolverClosures
{
    internal static class SolverFunctions
    {
        /// <summary>
        /// Given a row, the columns still free and the distribution list so far, returns the free
        /// column whose element is the largest by absolute value (the first of equal ones).
        /// </summary>
        [Serializable]
        internal class MaxColumnIndexSelector : OptimizedClosures.FSharpFunc<Vector, List<int>, List<Tuple<int, int>>, int>
        {
            internal MaxColumnIndexSelector() { }

            public override int Invoke(Vector row, List<int> freeColumns, List<Tuple<int, int>> distributionList)
            {
                int maxIndex = freeColumns[0];
                foreach (int column in freeColumns)
                    if (Math.Abs(row[column]) > Math.Abs(row[maxIndex])) maxIndex = column;
                return maxIndex;
            }
        }

        /// <summary>
        /// For each (row, column) of the distribution list, yields that row divided by its pivot
        /// matrix[row][column], with 0 in the pivot column, and divides bVector[row] by the same
        /// pivot.
        /// </summary>
        [Serializable]
        internal class PivotRowSequence : ForEachSequence<Tuple<int, int>, double[]>
        {
            public SquareMatrix Matrix;
            public List<Tuple<int, int>> DistributionList;
            public Vector BVector;
            public int Row;
            public int Column;
            public Tuple<int, int> Pair;
            public double[] PivotRow;

            internal PivotRowSequence(SquareMatrix matrix, List<Tuple<int, int>> distributionList, Vector bVector, int row, int column, IEnumerator<Tuple<int, int>> enumerator, Tuple<int, int> pair, double[] pivotRow, int pc, double[] current) : base(enumerator, pc, current)
            {
                Matrix = matrix;
                DistributionList = distributionList;
                BVector = bVector;
                Row = row;
                Column = column;
                Pair = pair;
                PivotRow = pivotRow;
            }

            protected override IEnumerable<Tuple<int, int>> Source() { return DistributionList; }

            protected override double[] Generate(Tuple<int, int> pair)
            {
                Pair = pair;
                Row = pair.Item1;
                Column = pair.Item2;
                PivotRow = Matrix.Rows[Row];
                double pivot = PivotRow[Column];
                var result = Array.ConvertAll(PivotRow, value => value / pivot);
                result[Column] = 0d;
                BVector[Row] /= pivot;
                return result;
            }

            public override IEnumerator<double[]> GetFreshEnumerator() { return new PivotRowSequence(Matrix, DistributionList, BVector, 0, 0, null, null, null, 0, null); }
        }

        /// <summary>
        /// Curried AsyncSolve of the Yakobi method; the adaptive method's curried closure serves
        /// any IAsyncSolvable.
        /// </summary>
        [Serializable]
        internal class YakobiAsyncSolveCurried : AdaptiveExplicitClosures.AdaptiveAsyncSolveCurried
        {
            internal YakobiAsyncSolveCurried(IAsyncSolvable<DiagnosticsAnswer> solvable) : base(solvable) { }
        }

        /// <summary>
        /// Holds a traceable method and its arguments, leaving the iteration limit for the async
        /// factory to pass in.
        /// </summary>
        [Serializable]
        internal class TraceSolveClosure : FSharpFunc<int, DiagnosticsAnswer>
        {
            public SLAE SolveSystem;
            public double Accuracy;
            public bool StartIsZero;
            public TraceableIterationMethod Method;

            internal TraceSolveClosure(SLAE solveSystem, double accuracy, bool startIsZero, TraceableIterationMethod method)
            {
                SolveSystem = solveSystem;
                Accuracy = accuracy;
                StartIsZero = startIsZero;
                Method = method;
            }

            public override DiagnosticsAnswer Invoke(int maxIterations)
            {
                return Method.TraceSolve(SolveSystem, Accuracy, StartIsZero, maxIterations);
            }
        }
    }
}
