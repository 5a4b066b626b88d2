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
        internal class ZeroSequence : ForEachSequence<int, double>
        {
            public Vector BVector;
            public int Index;

            internal ZeroSequence(Vector bVector, int index, IEnumerator<int> enumerator, int pc, double current) : base(enumerator, pc, current)
            {
                BVector = bVector;
                Index = index;
            }

            protected override IEnumerable<int> Source() { return Enumerable.Range(0, BVector.Length); }

            protected override double Generate(int index)
            {
                Index = index;
                return 0d;
            }

            public override IEnumerator<double> GetFreshEnumerator() { return new ZeroSequence(BVector, 0, null, 0, 0d); }
        }
    }

    /// <summary>
    /// Sequence that yields one generated value for each item of a source, in the form of an F#
    /// sequence expression: Pc is 0 before the start, 1 while enumerating and 2 once closed.
    /// </summary>
    [Serializable]
    internal abstract class ForEachSequence<TSource, T> : GeneratedSequenceBase<T>
    {
        public IEnumerator<TSource> Enumerator;
        public int Pc;
        public T Current;

        protected ForEachSequence(IEnumerator<TSource> enumerator, int pc, T current)
        {
            Enumerator = enumerator;
            Pc = pc;
            Current = current;
        }

        protected abstract IEnumerable<TSource> Source();
        protected abstract T Generate(TSource item);

        public override int GenerateNext(ref IEnumerable<T> next)
        {
            if (Pc == 0)
            {
                Enumerator = Source().GetEnumerator();
                Pc = 1;
            }
            if (Pc == 1 && Enumerator.MoveNext())
            {
                Current = Generate(Enumerator.Current);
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
        public override T LastGenerated { get { return Current; } }
    }
}
