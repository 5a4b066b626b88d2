using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace NumericalData.SolverClosures
{
    internal static class IterationHelpers
    {
        /// <summary>
        /// Iterates y(n+1) = bMatr*y(n) + bVec from a start vector and an iteration count, and
        /// returns the last vector with the count.
        /// </summary>
        [Serializable]
        internal class IterationStep : OptimizedClosures.FSharpFunc<Vector, int, Tuple<Vector, int>>
        {
            public double Accuracy;
            public int MaxIterations;
            public Matrix BMatrix;
            public Vector BVector;

            internal IterationStep(double accuracy, int maxIterations, Matrix bMatrix, Vector bVector)
            {
                Accuracy = accuracy;
                MaxIterations = maxIterations;
                BMatrix = bMatrix;
                BVector = bVector;
            }

            public override Tuple<Vector, int> Invoke(Vector prev, int iteration)
            {
                while (true)
                {
                    var next = (BMatrix * prev.ToMatrix()).ToVector() + BVector;
                    // Same stopping rule as the adaptive method: a small change between
                    // approximations, or the count past the limit.
                    if (Rates.FrobeniusRate(next - prev) <= Accuracy || iteration > MaxIterations)
                        return new Tuple<Vector, int>(next, iteration);

                    prev = next;
                    ++iteration;
                }
            }
        }

        /// <summary>
        /// Sequence of zeros, one for each component of the vector.
        /// </summary>
        [Serializable]
        internal class RangeSequence : GeneratedSequenceBase<double>
        {
            public Vector BVector;
            public int Index;
            public IEnumerator<int> Enumerator;
            public int Pc;
            public double Current;

            internal RangeSequence(Vector bVector, int index, IEnumerator<int> enumerator, int pc, double current)
            {
                BVector = bVector;
                Index = index;
                Enumerator = enumerator;
                Pc = pc;
                Current = current;
            }

            public override int GenerateNext(ref IEnumerable<double> next)
            {
                if (Pc == 0)
                {
                    Enumerator = Enumerable.Range(0, BVector.Length).GetEnumerator();
                    Pc = 1;
                }
                if (Pc == 1 && Enumerator.MoveNext())
                {
                    Index = Enumerator.Current;
                    Current = 0d;
                    return 1;
                }
                Close();
                return 0;
            }

            public override void Close()
            {
                if (Enumerator != null) Enumerator.Dispose();
                Pc = 2;
            }

            public override bool CheckClose { get { return Pc == 1; } }
            public override double LastGenerated { get { return Current; } }
            public override IEnumerator<double> GetFreshEnumerator() { return new RangeSequence(BVector, 0, null, 0, 0d); }
        }
    }
}
