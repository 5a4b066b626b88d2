/*
 * Wraps the async solving of the simple and adaptive explicit methods as curried F# function
 * values. Calling a method's AsyncSolve property yields a curried closure; giving it the system,
 * accuracy, start flag, iteration limit and success callback produces an invoker; giving that the
 * fail and cancel callbacks calls the method's IAsyncSolvable.AsyncSolve. That call builds a trace
 * closure that fixes every TraceSolve argument except the iteration limit, which
 * AsyncSolveFactory.Generate supplies. The two static classes repeat the same three-step chain,
 * one for each method.
 */
using System;
using System.Threading;
using Microsoft.FSharp.Core;
using NumericalData.SolvationMethods;
using NumericalData.SolvationMethods.Async;
using NumericalData.Systems;

namespace NumericalData.SolverClosures
{
    internal static class AdaptiveExplicitClosures
    {
        /// <summary>
        /// Deriving from the five-argument OptimizedClosures base lets F# callers pass the first
        /// five arguments in one call rather than one closure per argument.
        /// </summary>
        [Serializable]
        internal class AdaptiveAsyncSolveCurried : OptimizedClosures.FSharpFunc<SLAE, double, bool, int, Action<DiagnosticsAnswer>, FSharpFunc<Action<Exception>, FSharpFunc<Action<OperationCanceledException>, CancellationTokenSource>>>
        {
            /// <summary>
            /// The method object whose explicit AsyncSolve finally runs; each method's AsyncSolve
            /// property passes itself here.
            /// </summary>
            public IAsyncSolvable<DiagnosticsAnswer> Solvable;

            internal AdaptiveAsyncSolveCurried(IAsyncSolvable<DiagnosticsAnswer> solvable)
            {
                Solvable = solvable;
            }

            /// <summary>
            /// Starts no work: it only captures the five arguments in an invoker, so solving begins
            /// only after the fail and cancel callbacks are also given.
            /// </summary>
            public override FSharpFunc<Action<Exception>, FSharpFunc<Action<OperationCanceledException>, CancellationTokenSource>> Invoke(SLAE solveSystem, double accuracy, bool startIsZero, int maxIterations, Action<DiagnosticsAnswer> asyncSuccess)
            {
                return new AdaptiveAsyncSolveInvoker(Solvable, this, solveSystem, accuracy, startIsZero, maxIterations, asyncSuccess);
            }
        }

        /// <summary>
        /// Holds the first five arguments until the last two arrive.
        /// </summary>
        [Serializable]
        internal class AdaptiveAsyncSolveInvoker : OptimizedClosures.FSharpFunc<Action<Exception>, Action<OperationCanceledException>, CancellationTokenSource>
        {
            public IAsyncSolvable<DiagnosticsAnswer> Solvable;
            public AdaptiveAsyncSolveCurried Owner;
            public SLAE SolveSystem;
            public double Accuracy;
            public bool StartIsZero;
            public int MaxIterations;
            public Action<DiagnosticsAnswer> AsyncSuccess;

            internal AdaptiveAsyncSolveInvoker(IAsyncSolvable<DiagnosticsAnswer> solvable, AdaptiveAsyncSolveCurried owner, SLAE solveSystem, double accuracy, bool startIsZero, int maxIterations, Action<DiagnosticsAnswer> asyncSuccess)
            {
                Solvable = solvable;
                Owner = owner;
                SolveSystem = solveSystem;
                Accuracy = accuracy;
                StartIsZero = startIsZero;
                MaxIterations = maxIterations;
                AsyncSuccess = asyncSuccess;
            }

            /// <summary>
            /// Forwards all seven arguments to AsyncSolve and returns its CancellationTokenSource,
            /// which the caller keeps to cancel the run.
            /// </summary>
            public override CancellationTokenSource Invoke(Action<Exception> asyncFail, Action<OperationCanceledException> asyncCancel)
            {
                return Solvable.AsyncSolve(SolveSystem, Accuracy, StartIsZero, MaxIterations, AsyncSuccess, asyncFail, asyncCancel);
            }
        }

        /// <summary>
        /// Binds system, accuracy and start flag so that AsyncSolveFactory.Generate can run the
        /// solve as a function of the iteration limit alone.
        /// </summary>
        [Serializable]
        internal class AdaptiveTraceSolveClosure : FSharpFunc<int, DiagnosticsAnswer>
        {
            public SLAE SolveSystem;
            public double Accuracy;
            public bool StartIsZero;
            public AdaptiveExplicitSolvationMethod Method;

            internal AdaptiveTraceSolveClosure(SLAE solveSystem, double accuracy, bool startIsZero, AdaptiveExplicitSolvationMethod method)
            {
                SolveSystem = solveSystem;
                Accuracy = accuracy;
                StartIsZero = startIsZero;
                Method = method;
            }

            /// <summary>
            /// The limit given here comes from AsyncSolveFactory.Generate, which receives
            /// maxIterations from the method's AsyncSolve; the result is TraceSolve's
            /// DiagnosticsAnswer, not a plain Answer.
            /// </summary>
            public override DiagnosticsAnswer Invoke(int maxIterations)
            {
                return Method.TraceSolve(SolveSystem, Accuracy, StartIsZero, maxIterations);
            }
        }
    }

    /// <summary>
    /// Mirrors AdaptiveExplicitClosures step for step; only the method type bound in the trace
    /// closure differs.
    /// </summary>
    internal static class SimpleExplicitClosures
    {
        [Serializable]
        internal class SimpleAsyncSolveCurried : OptimizedClosures.FSharpFunc<SLAE, double, bool, int, Action<DiagnosticsAnswer>, FSharpFunc<Action<Exception>, FSharpFunc<Action<OperationCanceledException>, CancellationTokenSource>>>
        {
            public IAsyncSolvable<DiagnosticsAnswer> Solvable;

            internal SimpleAsyncSolveCurried(IAsyncSolvable<DiagnosticsAnswer> solvable)
            {
                Solvable = solvable;
            }

            /// <summary>
            /// As in the adaptive chain, this only captures arguments and starts nothing.
            /// </summary>
            public override FSharpFunc<Action<Exception>, FSharpFunc<Action<OperationCanceledException>, CancellationTokenSource>> Invoke(SLAE solveSystem, double accuracy, bool startIsZero, int maxIterations, Action<DiagnosticsAnswer> asyncSuccess)
            {
                return new SimpleAsyncSolveInvoker(Solvable, this, solveSystem, accuracy, startIsZero, maxIterations, asyncSuccess);
            }
        }

        [Serializable]
        internal class SimpleAsyncSolveInvoker : OptimizedClosures.FSharpFunc<Action<Exception>, Action<OperationCanceledException>, CancellationTokenSource>
        {
            public IAsyncSolvable<DiagnosticsAnswer> Solvable;
            public SimpleAsyncSolveCurried Owner;
            public SLAE SolveSystem;
            public double Accuracy;
            public bool StartIsZero;
            public int MaxIterations;
            public Action<DiagnosticsAnswer> AsyncSuccess;

            internal SimpleAsyncSolveInvoker(IAsyncSolvable<DiagnosticsAnswer> solvable, SimpleAsyncSolveCurried owner, SLAE solveSystem, double accuracy, bool startIsZero, int maxIterations, Action<DiagnosticsAnswer> asyncSuccess)
            {
                Solvable = solvable;
                Owner = owner;
                SolveSystem = solveSystem;
                Accuracy = accuracy;
                StartIsZero = startIsZero;
                MaxIterations = maxIterations;
                AsyncSuccess = asyncSuccess;
            }

            /// <summary>
            /// The same seven-argument forwarding as the adaptive invoker, ending in
            /// SimpleExplicitSolvationMethod's explicit AsyncSolve.
            /// </summary>
            public override CancellationTokenSource Invoke(Action<Exception> asyncFail, Action<OperationCanceledException> asyncCancel)
            {
                return Solvable.AsyncSolve(SolveSystem, Accuracy, StartIsZero, MaxIterations, AsyncSuccess, asyncFail, asyncCancel);
            }
        }

        /// <summary>
        /// Typed to SimpleExplicitSolvationMethod so that TraceSolve is called on the simple
        /// method, whose Solve steps with t = 1/FrobeniusRate(A).
        /// </summary>
        [Serializable]
        internal class SimpleTraceSolveClosure : FSharpFunc<int, DiagnosticsAnswer>
        {
            public SLAE SolveSystem;
            public double Accuracy;
            public bool StartIsZero;
            public SimpleExplicitSolvationMethod Method;

            internal SimpleTraceSolveClosure(SLAE solveSystem, double accuracy, bool startIsZero, SimpleExplicitSolvationMethod method)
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
