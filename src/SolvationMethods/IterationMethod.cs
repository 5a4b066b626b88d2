using System;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace NumericalData.SolvationMethods
{
    using NumericalData.Systems;
    using NumericalData.SolverClosures;

    /// <summary>
    /// Base type for iteration method.
    /// </summary>
    [Serializable]
    [AbstractClass]
    public abstract class IterationMethod
    {
        protected IterationMethod() { }
        /// <summary>
        /// Solves provided system of linear algebraic equations. Returns result.
        /// </summary>
        /// <param name="system">System of linear algebraic equations.</param>
        /// <param name="accuracy">Accuracy.</param>
        /// <param name="startIsZero">Does initial vector become zero-vector ?</param>
        /// <param name="maxIterations">Maximum iterations number.</param>
        /// <returns>Solved system of linear algebraic equations.</returns>
        public abstract Answer Solve(SLAE system, double accuracy, bool startIsZero, int maxIterations);

        /// <summary>
        /// Supporting method. Iterates answer vector.
        /// </summary>
        /// <param name="accur">Accuracy.</param>
        /// <param name="startVectorIsZero">Does initial vector become zero-vector ?</param>
        /// <param name="maxIterations">Maximum iterations number.</param>
        /// <param name="bMatr">Matrix, required for calculations.</param>
        /// <param name="bVec">Vector, required for calculations.</param>
        /// <returns>Iterations number and answer vector.</returns>
        public virtual Tuple<Vector, int> Iterate(double accur, bool startVectorIsZero, int maxIterations, Matrix bMatr, Vector bVec)
        {
            // The step function is curried: a start vector, then an iteration counter beginning at
            // 0.
            FSharpFunc<Vector, FSharpFunc<int, Tuple<Vector, int>>> loopFunction = new IterationHelpers.IterationStep(accur, maxIterations, bMatr, bVec);

            // With startVectorIsZero the start is a vector of bVec's length filled with zeros;
            // otherwise iteration starts from bVec itself.
            if (startVectorIsZero) return FSharpFunc<Vector, int>.InvokeFast(loopFunction, new Vector(SeqModule.ToArray<double>(new IterationHelpers.ZeroSequence(bVec, 0, null, 0, 0d))), 0);
            else return FSharpFunc<Vector, int>.InvokeFast(loopFunction, bVec, 0);
        }

        /// <summary>
        /// Answer for an iterated vector: the mistake is the Frobenius rate of A*x-b of the system.
        /// </summary>
        protected static Answer CreateAnswer(SLAE system, Tuple<Vector, int> result, double accuracy)
        {
            var mistake = Rates.FrobeniusRate((system.InitialMatrix * result.Item1.ToMatrix()).ToVector() - system.InitialVector);
            return new Answer(result.Item1, result.Item2, mistake, accuracy);
        }
    }

    /// <summary>
    /// Base type for traceable iteration methods.
    /// </summary>
    [Serializable]
    [AbstractClass]
    public abstract class TraceableIterationMethod : IterationMethod
    {
        protected TraceableIterationMethod() : base() { }

        /// <summary>
        /// Solves the system and returns the answer with the elapsed time and the bytes allocated.
        /// </summary>
        public DiagnosticsAnswer TraceSolve(SLAE system, double accuracy, bool startIsZero, int maxIterations)
        {
            long memoryBefore = GC.GetAllocatedBytesForCurrentThread();
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            var answer = Solve(system, accuracy, startIsZero, maxIterations);
            stopwatch.Stop();
            return new DiagnosticsAnswer(answer, stopwatch.Elapsed, GC.GetAllocatedBytesForCurrentThread() - memoryBefore);
        }
    }
}


namespace NumericalData.SolvationMethods.Async
{
    using NumericalData.Systems;

    /// <summary>
    /// Contains instruments required for asynchronous methods.
    /// </summary>
    [Serializable]
    public class AsyncSolveFactory
    {
        /// <summary>
        /// Starts the computation at once in the background and returns the source that cancels it;
        /// each outcome is delivered through exactly one of the three callbacks.
        /// </summary>
        internal static CancellationTokenSource Generate<TInput, TOutput>(FSharpFunc<TInput, TOutput> solvMethod, TInput inputData, Action<TOutput> asyncSuccess, Action<Exception> asyncFail, Action<OperationCanceledException> asyncCancel) where TOutput : Answer
        {
            // The Action callbacks are wrapped as F# functions returning unit, which the F#
            // continuation API requires.
            FSharpFunc<TOutput, Unit> asyncSuccess_ = FSharpFunc<TOutput, Unit>.FromConverter(result => { asyncSuccess(result); return null; });
            FSharpFunc<Exception, Unit> asyncFail_ = FSharpFunc<Exception, Unit>.FromConverter(error => { asyncFail(error); return null; });
            FSharpFunc<OperationCanceledException, Unit> asyncCancel_ = FSharpFunc<OperationCanceledException, Unit>.FromConverter(cancel => { asyncCancel(cancel); return null; });

            FSharpAsyncBuilder asyncBuilder = ExtraTopLevelOperators.DefaultAsyncBuilder;

            // The solver runs inside the delayed body after a switch to the thread pool, so it
            // executes in the background when the async starts and not when Generate builds it.
            Func<TInput, FSharpAsync<TOutput>> asyncfunc = s =>
            {
                TOutput answer = solvMethod.Invoke(s);
                return asyncBuilder.Return(answer);
            };

            // TryCancelled runs asyncCancel_ if the token is cancelled, so the cancel continuation
            // given to StartWithContinuations below does nothing and the callback runs once.
            FSharpAsync<TOutput> computation = FSharpAsync.TryCancelled(asyncBuilder.Delay(FSharpFunc<Unit, FSharpAsync<TOutput>>.FromConverter(unit => asyncBuilder.Bind(FSharpAsync.SwitchToThreadPool(), FSharpFunc<Unit, FSharpAsync<TOutput>>.FromConverter(_ => asyncfunc(inputData))))), asyncCancel_);

            CancellationTokenSource tokenSource = new CancellationTokenSource();

            // The token belongs to the returned source; if a caller disposes the source before the
            // run finishes, cancellation can no longer be requested.
            FSharpAsync.StartWithContinuations(computation, asyncSuccess_, asyncFail_, FSharpFunc<OperationCanceledException, Unit>.FromConverter(cancel => null), FSharpOption<CancellationToken>.Some(tokenSource.Token));

            return tokenSource;
        }
    }
}
