using NumericalData.Attributes;
using NumericalData.Systems;
using NumericalData.SolvationMethods.Async;
using NumericalData.SolverClosures;
using Microsoft.FSharp.Core;
using System;
using System.Threading;

namespace NumericalData.SolvationMethods
{
    /// Represents  Simple Explicit iteration method of systems of linear equations solving.
    /// This method calculates system solve from this formula:
    ///
    /// y(n+1)=(I-tA)*y(n)+tb, x=y(n), I is identity matrix
    /// (Ax-b=0, y(n+1)=(I-tA)*y(n)+tb, x=y(n), I is identity matrix)
    ///
    /// where t is iteration parameter, u is the
    /// next iteration vector or final answer if needed precise is achieved.
    [Serializable]
    [SolvationMethodAnalysisWorkName("Simple Explicit Method")]
    public class SimpleExplicitSolvationMethod : TraceableIterationMethod, IAsyncSolvable<DiagnosticsAnswer>
    {
        /// <summary>
        /// Iterates with t = 1/FrobeniusRate(A), the step the adaptive method starts from.
        /// </summary>
        public override Answer Solve(SLAE system, double accuracy, bool startIsZero, int maxIterations)
        {
            var A = system.InitialMatrix;
            var t = 1 / Rates.FrobeniusRate(A);
            var E = MatrixGenerators<SquareMatrix>.IdentityMatrix(A.ColumnsNumber);
            return CreateAnswer(system, Iterate(accuracy, startIsZero, maxIterations, E - t * A, t * system.InitialVector), accuracy);
        }

        /// <summary>
        /// Curried form of the asynchronous solve for F# callers. Supplying the system, accuracy,
        /// start flag, iteration limit and success callback returns a function that still waits for
        /// the failure and cancellation callbacks.
        /// </summary>
        public FSharpFunc<SLAE, FSharpFunc<double, FSharpFunc<bool, FSharpFunc<int, FSharpFunc<Action<DiagnosticsAnswer>, FSharpFunc<Action<Exception>, FSharpFunc<Action<OperationCanceledException>, CancellationTokenSource>>>>>>> AsyncSolve
        {
            get { return new SimpleExplicitClosures.SimpleAsyncSolveCurried(this); }
        }

        /// <summary>
        /// Wraps a traced solve of this system in a closure over the iteration limit, so the async
        /// factory can run it and route the result, an exception or a cancellation to the matching
        /// callback.
        /// </summary>
        CancellationTokenSource IAsyncSolvable<DiagnosticsAnswer>.AsyncSolve(SLAE system, double accur, bool startIsZero, int maxIterations, Action<DiagnosticsAnswer> asyncSuccess, Action<Exception> asyncFail, Action<OperationCanceledException> asyncCancel)
        {
            var traceSolve = new SimpleExplicitClosures.SimpleTraceSolveClosure(system, accur, startIsZero, this);
            return AsyncSolveFactory.Generate<int, DiagnosticsAnswer>(traceSolve, maxIterations, asyncSuccess, asyncFail, asyncCancel);
        }
    }

    /// Represents  Adaptive Simple Explicit iteration method of systems of linear equations solving.
    /// This method calculates system solve from this formula:
    ///
    /// y(n+1)=(I-tA)*y(n)+tb, x=y(n), I is identity matrix
    /// (Ax-b=0, y(n+1)=(I-tA)*y(n)+tb, x=y(n), I is identity matrix)
    ///
    /// where t is iteration parameter, u is the
    /// next iteration vector or final answer if needed precise is achieved.
    ///
    /// Also this method adapts speed using next rule:
    /// if the residual |A*y(n)-b| is less than the previous one => changes t(n) = t(n-1)-(t(n-1)-t(n-2))
    /// else changes t(n) = t(n-1)+t(n-1)*0.9
    /// then calculates y(n+1) = (I-t(n)A)*y(n)+t(n)b
    [Serializable]
    [SolvationMethodAnalysisWorkName("Adaptive Simple Explicit Method")]
    public class AdaptiveExplicitSolvationMethod : TraceableIterationMethod, IAsyncSolvable<DiagnosticsAnswer>
    {
        public override Answer Solve(SLAE system, double accuracy, bool startIsZero, int maxIterations)
        {
            return CreateAnswer(system, Iterate(accuracy, startIsZero, maxIterations, system.InitialMatrix, system.InitialVector), accuracy);
        }

        /// <summary>
        /// The first step size is one over the Frobenius norm of the matrix, and the first step
        /// change equals it. A zero norm makes this step infinite.
        /// </summary>
        public override Tuple<Vector, int> Iterate(double accur, bool startIsZero, int maxIterations, Matrix startMatr, Vector startVec)
        {
            var maxT = 1 / Rates.FrobeniusRate(startMatr);
            var E = MatrixGenerators<SquareMatrix>.IdentityMatrix(startMatr.ColumnsNumber);

            // Carries the previous approximation, the previous residual, the previous step size,
            // the last step change and the iteration count, all updated in place each pass.
            Func<Vector, double, double, double, int, Tuple<Vector, int>> loopFunction = (prev, prevMistake, prevTau, tauDelta, iteration) =>
            {
                while (true)
                {
                    // An infinite residual means the iterations have diverged, so the run stops
                    // with an exception rather than carrying on with overflowed values.
                    if (Double.IsInfinity(prevMistake))
                        throw new Exceptions.SLAEInitialMatrixCantBeSolvedException();

                    double tau = prevTau;
                    // Residual of the current approximation. It is compared with the previous one
                    // to decide how the step size changes.
                    var currentMistake = Rates.FrobeniusRate((startMatr * prev.ToMatrix()).ToVector() - startVec);
                    // The first pass has a previous residual of 0, so this branch is never taken
                    // on it and tau grows. For example, starting from maxT = 0.5, tau becomes
                    // 0.95.
                    if (prevMistake > currentMistake)
                        tau = tau - tauDelta;
                    else
                        tau = tau + tau * 0.9;

                    var next = ((E - tau * startMatr) * prev.ToMatrix()).ToVector() + tau * startVec;
                    var precise = Rates.FrobeniusRate(next - prev);
                    // Stops on a small change between approximations, not on a small residual.
                    // Because the test is a strict greater-than, up to maxIterations + 2 steps can
                    // run.
                    if (precise <= accur || iteration > maxIterations)
                        return new Tuple<Vector, int>(next, iteration);

                    prev = next;
                    prevMistake = currentMistake;
                    // The next step change is the one just applied. After a fall in the residual,
                    // tau then repeats that change with the opposite sign.
                    tauDelta = tau - prevTau;
                    prevTau = tau;
                    ++iteration;
                }
            };

            // A zero start uses a vector of zeros with the same length as the right-hand side.
            // Otherwise the right-hand side itself is the first approximation.
            if (startIsZero)
                return loopFunction(new Vector(new double[startVec.Length]), 0, maxT, maxT, 0);

            return loopFunction(startVec, 0, maxT, maxT, 0);
        }

        /// <summary>
        /// Same curried asynchronous entry point as in the simple method, here backed by the
        /// adaptive closures.
        /// </summary>
        public FSharpFunc<SLAE, FSharpFunc<double, FSharpFunc<bool, FSharpFunc<int, FSharpFunc<Action<DiagnosticsAnswer>, FSharpFunc<Action<Exception>, FSharpFunc<Action<OperationCanceledException>, CancellationTokenSource>>>>>>> AsyncSolve
        {
            get { return new AdaptiveExplicitClosures.AdaptiveAsyncSolveCurried(this); }
        }

        CancellationTokenSource IAsyncSolvable<DiagnosticsAnswer>.AsyncSolve(SLAE system, double accur, bool startIsZero, int maxIterations, Action<DiagnosticsAnswer> asyncSuccess, Action<Exception> asyncFail, Action<OperationCanceledException> asyncCancel)
        {
            var traceSolve = new AdaptiveExplicitClosures.AdaptiveTraceSolveClosure(system, accur, startIsZero, this);
            return AsyncSolveFactory.Generate<int, DiagnosticsAnswer>(traceSolve, maxIterations, asyncSuccess, asyncFail, asyncCancel);
        }
    }
}
