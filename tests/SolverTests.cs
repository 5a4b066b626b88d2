/*
 * Checks the three solvers on a system whose answer is (1, 2, 3): synchronously from both start
 * choices, with tracing, through the async interface and through the curried AsyncSolve property.
 * RunAsync turns the callbacks into one awaited Task. Further facts cover the iteration limit, a
 * vector of wrong length, systems the methods reject, and pivots taken in a cycle.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using NumericalData;
using NumericalData.Exceptions;
using NumericalData.SolvationMethods;
using NumericalData.SolvationMethods.Async;
using NumericalData.Systems;
using Xunit;

public class SolverTests
{
    static SLAE System3(double[][] a, double[] b) => new SLAE(new SquareMatrix(a), new Vector(b));

    // 4x + y = 6, x + 3y + z = 10, y + 2z = 8: x = (1, 2, 3).
    static SLAE Sample() => System3(new[] { new[] { 4d, 1, 0 }, new[] { 1d, 3, 1 }, new[] { 0d, 1, 2 } }, new[] { 6d, 10, 8 });

    static void AssertOneTwoThree(Answer answer)
    {
        // Precision 6 makes xUnit compare both values rounded to six decimal places, so 1.0000004
        // passes as 1.
        for (int i = 0; i < 3; i++) Assert.Equal(i + 1, answer.AnswerVector[i], 6);
        Assert.True(answer.Mistake < 1e-6);
    }

    public static IEnumerable<object[]> Methods() => new[]
    {
        new object[] { new SimpleExplicitSolvationMethod() },
        new object[] { new AdaptiveExplicitSolvationMethod() },
        new object[] { new YakobiImplicitMethod() },
    };

    /// <summary>
    /// Pairs each method with the start flag true and false, giving six rows.
    /// </summary>
    public static IEnumerable<object[]> MethodsAndStarts()
    {
        foreach (var method in Methods())
        {
            yield return new[] { method[0], true };
            yield return new[] { method[0], false };
        }
    }

    [Theory]
    [MemberData(nameof(MethodsAndStarts))]
    public void Solve_FromZeroAndFromB_GivesTheAnswer(TraceableIterationMethod method, bool startIsZero)
    {
        var answer = method.Solve(Sample(), 1e-9, startIsZero, 10000);
        AssertOneTwoThree(answer);
        Assert.Equal(1e-9, answer.Accuracy);
    }

    [Theory]
    [MemberData(nameof(Methods))]
    public void TraceSolve_GivesTheAnswerWithTimeAndMemory(TraceableIterationMethod method)
    {
        var answer = method.TraceSolve(Sample(), 1e-9, true, 10000);
        AssertOneTwoThree(answer);
        // TraceSolve must also measure the run, so both elapsed time and memory use have to be
        // positive.
        Assert.True(answer.ElapsedTime > 0);
        Assert.True(answer.MemoryUsage > 0);
    }

    /// <summary>
    /// The callbacks complete one TaskCompletionSource, which throws if it is set a second time.
    /// WaitAsync fails with a TimeoutException if no callback arrives within 30 seconds. Cancel
    /// makes the awaited task throw TaskCanceledException.
    /// </summary>
    static Task<DiagnosticsAnswer> RunAsync(Func<Action<DiagnosticsAnswer>, Action<Exception>, Action<OperationCanceledException>, CancellationTokenSource> start)
    {
        var result = new TaskCompletionSource<DiagnosticsAnswer>();
        start(result.SetResult, result.SetException, _ => result.SetCanceled());
        return result.Task.WaitAsync(TimeSpan.FromSeconds(30));
    }

    [Theory]
    [MemberData(nameof(Methods))]
    public async Task AsyncSolve_ThroughInterface_ReachesSuccess(TraceableIterationMethod method)
    {
        var solvable = (IAsyncSolvable<DiagnosticsAnswer>)method;
        using var returned = new ManualResetEventSlim();
        bool returnedBeforeTheAnswer = false;
        AssertOneTwoThree(await RunAsync((success, fail, cancel) =>
        {
            // The success callback waits up to 5 seconds for the event set after AsyncSolve
            // returns. If the answer came back inside AsyncSolve on this thread, the wait would
            // time out and the flag would stay false.
            var source = solvable.AsyncSolve(Sample(), 1e-9, false, 10000, answer => { returnedBeforeTheAnswer = returned.Wait(TimeSpan.FromSeconds(5)); success(answer); }, fail, cancel);
            returned.Set();
            return source;
        }));
        Assert.True(returnedBeforeTheAnswer);
    }

    [Fact]
    public async Task AsyncSolve_CancelledAtOnce_ReachesCancelCallbackOnce()
    {
        // RunAsync's cancel callback throws if it is called a second time. The solve may begin before the cancel, so an answer is also accepted.
        IAsyncSolvable<DiagnosticsAnswer> method = new YakobiImplicitMethod();
        var outcome = RunAsync((success, fail, cancel) =>
        {
            var source = method.AsyncSolve(Sample(), 1e-9, true, 10000, success, fail, cancel);
            source.Cancel();
            return source;
        });
        // Either outcome passes: a cancel surfaces as TaskCanceledException, while a failure or
        // timeout still fails the test.
        try { AssertOneTwoThree(await outcome); }
        catch (TaskCanceledException) { }
    }

    public static IEnumerable<object[]> CurriedAsyncSolves() => new[]
    {
        new object[] { new SimpleExplicitSolvationMethod().AsyncSolve },
        new object[] { new AdaptiveExplicitSolvationMethod().AsyncSolve },
        new object[] { new YakobiImplicitMethod().AsyncSolve },
    };

    [Theory]
    [MemberData(nameof(CurriedAsyncSolves))]
    public async Task AsyncSolve_CurriedProperty_ReachesSuccess(FSharpFunc<SLAE, FSharpFunc<double, FSharpFunc<bool, FSharpFunc<int, FSharpFunc<Action<DiagnosticsAnswer>, FSharpFunc<Action<Exception>, FSharpFunc<Action<OperationCanceledException>, CancellationTokenSource>>>>>>> asyncSolve)
    {
        // Applies the seven arguments one at a time; each Invoke returns the next curried
        // function, and the last returns the CancellationTokenSource.
        AssertOneTwoThree(await RunAsync((success, fail, cancel) =>
            asyncSolve.Invoke(Sample()).Invoke(1e-9).Invoke(true).Invoke(10000).Invoke(success).Invoke(fail).Invoke(cancel)));
    }

    [Fact]
    public void Solve_StopsPastMaxIterations()
    {
        // With accuracy 0, the loop ends at the limit unless two approximations coincide exactly.
        // The count stops at 4, one past the limit of 3, well short of (1, 2, 3).
        var answer = new SimpleExplicitSolvationMethod().Solve(Sample(), 0, true, 3);
        Assert.Equal(4, answer.IterationsNumber);
        Assert.True(answer.Mistake > 1e-3);
    }

    [Fact]
    public void SLAE_VectorOfWrongLength_Throws()
    {
        var error = Assert.Throws<SLAESystemVectorDimentionException>(() =>
            System3(new[] { new[] { 4d, 1, 0 }, new[] { 1d, 3, 1 }, new[] { 0d, 1, 2 } }, new[] { 6d, 10 }));
        Assert.Equal(2, error.Data0);
    }

    [Fact]
    public void AdaptiveExplicit_DivergingSystem_Throws()
    {
        var system = new SLAE(new SquareMatrix(new[] { new[] { 0d, 1 }, new[] { 1d, 0 } }), new Vector(new[] { 1d, 2 }));
        Assert.Throws<SLAEInitialMatrixCantBeSolvedException>(() => new AdaptiveExplicitSolvationMethod().Solve(system, 1e-9, true, 100000));
    }

    [Fact]
    public void Yakobi_RowWithOnlyZeroCandidates_Throws()
    {
        // Row 0's largest element, 2, takes column 1, so only column 0 is left for row 1, where it
        // holds 0; the error carries that pair (1, 0).
        var system = new SLAE(new SquareMatrix(new[] { new[] { 1d, 2 }, new[] { 0d, 0 } }), new Vector(new[] { 1d, 2 }));
        var error = Assert.Throws<SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException>(() => new YakobiImplicitMethod().Solve(system, 1e-9, true, 100));
        Assert.Equal((1, 0), (error.Data0, error.Data1));
    }

    [Fact]
    public async Task Yakobi_MRateAboveOne_ThrowsAndReachesFailureCallback()
    {
        // Dividing each row by its pivot 3 leaves 2/3 and 2/3 off the diagonal, a row sum of 4/3,
        // above one. The sync call throws, and the async call passes the same exception type to
        // the failure callback.
        SLAE system = System3(new[] { new[] { 3d, 2, 2 }, new[] { 2d, 3, 2 }, new[] { 2d, 2, 3 } }, new[] { 1d, 2, 3 });
        IAsyncSolvable<DiagnosticsAnswer> method = new YakobiImplicitMethod();
        Assert.Throws<SLAEInitialMatrixCantBeSolvedException>(() => ((YakobiImplicitMethod)method).Solve(system, 1e-9, true, 100));
        await Assert.ThrowsAsync<SLAEInitialMatrixCantBeSolvedException>(() =>
            RunAsync((success, fail, cancel) => method.AsyncSolve(system, 1e-9, true, 100, success, fail, cancel)));
    }

    [Fact]
    public void Yakobi_PivotsInACycleOfThree_GivesTheAnswer()
    {
        // Pivots (0, 1), (1, 2), (2, 0): the rows must end in the order 2, 0, 1.
        var system = System3(new[] { new[] { 1d, 10, 2 }, new[] { 2d, 1, 10 }, new[] { 10d, 2, 1 } }, new[] { 27d, 34, 17 });
        // After dividing by the pivots of 10, each row keeps 1/10 and 2/10, a row sum of 0.3. For
        // the first equation, 1 + 20 + 6 = 27.
        AssertOneTwoThree(new YakobiImplicitMethod().Solve(system, 1e-9, true, 10000));
    }
}
