/*
 * Holds the result of a solve. Answer stores the solution vector, the iteration count, the mistake
 * and the accuracy, and DiagnosticsAnswer adds the elapsed milliseconds and the bytes allocated.
 * Each value sits in an internal field and is exposed through two identical getters, one with an
 * m_ prefix and one with a plain name. Properties tagged with PropertyAnalysisWorkName carry a
 * display name for analysis, while Accuracy has no tag.
 */
namespace NumericalData.Systems
{
    using System;
    using Microsoft.FSharp.Core;

    /// <summary>
    /// Base implementation of answer.
    /// </summary>
    [Serializable]
    [AbstractClass]
    public abstract partial class BaseAnswer
    {
        internal Vector VectorValue;
        public Vector m_vec { get { return this.VectorValue; } }
        /// <summary>
        /// Answer vector.
        /// </summary>
        public Vector AnswerVector { get { return this.VectorValue; } }
        /// <summary>
        /// The vector is stored as given, with no length check.
        /// </summary>
        protected BaseAnswer(Vector vec) { VectorValue = vec; }
    }

    /// <summary>
    /// Answer for system of linear algebraic equations.
    /// </summary>
    [Serializable]
    public class Answer : BaseAnswer
    {
        internal int IterationCount;
        internal double AccuracyValue;
        internal double MistakeValue;
        public int m_iterations { get { return this.IterationCount; } }
        public double m_accuracy { get { return this.AccuracyValue; } }
        public double m_mistake { get { return this.MistakeValue; } }
        /// <summary>
        /// The mistake comes before the accuracy here, unlike the field order; CreateAnswer passes
        /// the Frobenius rate of A*x-b as the mistake.
        /// </summary>
        public Answer(Vector vec, int iters, double mistake, double accur) : base(vec)
        {
            IterationCount = iters;
            AccuracyValue = accur;
            MistakeValue = mistake;
        }
        /// <summary>
        /// Lets DiagnosticsAnswer wrap an Answer returned by Solve by reading its public properties
        /// into the new instance's fields.
        /// </summary>
        internal Answer(Answer ans) : base(ans.AnswerVector)
        {
            IterationCount = ans.IterationsNumber;
            AccuracyValue = ans.Accuracy;
            MistakeValue = ans.Mistake;
        }

        [Attributes.PropertyAnalysisWorkName("Number Of Iterations")]
        public int IterationsNumber { get { return this.IterationCount; } }
        public double Accuracy { get { return this.AccuracyValue; } }
        [Attributes.PropertyAnalysisWorkName("Mistake")]
        public double Mistake { get { return this.MistakeValue; } }
    }

    /// <summary>
    /// Diagnostics information.
    /// </summary>
    [Serializable]
    public class DiagnosticsAnswer : Answer
    {
        internal double ElapsedMilliseconds;
        /// <summary>
        /// Difference in allocated bytes for the current thread around Solve, so allocations made
        /// on other threads are not counted.
        /// </summary>
        internal long MemoryValue;
        public double m_elapsedTime { get { return this.ElapsedMilliseconds; } }
        public long m_memoryUsage { get { return this.MemoryValue; } }
        public DiagnosticsAnswer(Answer ans, TimeSpan elapsed, long memUsage) : base(ans)
        {
            // Stored as a double in milliseconds; for example, 1.5 seconds becomes 1500.0.
            ElapsedMilliseconds = elapsed.TotalMilliseconds;
            MemoryValue = memUsage;
        }
        [Attributes.PropertyAnalysisWorkName("Memory Usage")]
        public long MemoryUsage { get { return this.MemoryValue; } }
        [Attributes.PropertyAnalysisWorkName("Elapsed Milliseconds")]
        public double ElapsedTime { get { return this.ElapsedMilliseconds; } }
    }
}
