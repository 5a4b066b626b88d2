using System;
using System.Threading;

using NumericalData.Systems;

namespace NumericalData.SolvationMethods.Async
{
    /// <summary>
    /// Solver contract; TOutput is the answer type handed to the success callback, restricted to
    /// BaseAnswer subclasses.
    /// </summary>
    public interface IAsyncSolvable<TOutput> where TOutput : BaseAnswer
    {
        /// <summary>
        /// Returns a cancellation source; cancelling it reports through asyncCancel.
        /// </summary>
        CancellationTokenSource AsyncSolve(
            SLAE system, double accur, bool startFromBestPoint, int maxIterations,
            Action<TOutput> asyncSuccess,
            Action<Exception> asyncFail,
            Action<OperationCanceledException> asyncCancel);
    }
}
