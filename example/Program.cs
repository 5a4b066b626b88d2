/*
 * Solves one three-by-three system with three iterative methods and prints each answer. The first
 * two run synchronously. The Yakobi method runs through the async interface, and its success,
 * failure and cancel callbacks each set one event.
 */
using System;
using System.Linq;
using System.Threading;
using NumericalData;
using NumericalData.Systems;
using NumericalData.SolvationMethods;
using NumericalData.SolvationMethods.Async;

// Solves 4x + y = 6, x + 3y + z = 10, y + 2z = 8 (answer 1, 2, 3) with each method.
var system = new SLAE(
    new SquareMatrix(new[] { new[] { 4d, 1, 0 }, new[] { 1d, 3, 1 }, new[] { 0d, 1, 2 } }),
    new Vector(new[] { 6d, 10, 8 }));

void Show(string name, Answer answer) =>
    Console.WriteLine($"{name}: x = ({string.Join(", ", Enumerable.Range(0, answer.AnswerVector.Length).Select(i => answer.AnswerVector[i].ToString("F6")))}), iterations {answer.IterationsNumber}, mistake {answer.Mistake:E2}");

Show("Simple explicit", new SimpleExplicitSolvationMethod().Solve(system, 1e-9, true, 10000));
Show("Adaptive explicit", new AdaptiveExplicitSolvationMethod().TraceSolve(system, 1e-9, true, 10000));

using var done = new ManualResetEventSlim();
IAsyncSolvable<DiagnosticsAnswer> yakobi = new YakobiImplicitMethod();
yakobi.AsyncSolve(system, 1e-9, true, 10000,
    answer => { Show("Implicit Yakobi (async)", answer); done.Set(); },
    error => { Console.WriteLine($"Implicit Yakobi failed: {error}"); done.Set(); },
    cancel => { Console.WriteLine("Implicit Yakobi cancelled"); done.Set(); });
// Blocks the main thread until one of the three callbacks has set the event, so the async result
// is printed before the program goes on.
done.Wait();
