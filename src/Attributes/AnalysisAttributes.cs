using System;

namespace NumericalData.Attributes
{
    /// <summary>
    /// Work name for diagnostic information's properties.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyAnalysisWorkName : Attribute 
    {
        /// <summary>
        /// The stored name is readable only inside this assembly.
        /// </summary>
        internal string name;
        public PropertyAnalysisWorkName(string name) { this.name = name; } 
    }

    /// <summary>
    /// Type's work name for analysis purposes, used for iteration methods only.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class)]
    public class SolvationMethodAnalysisWorkName : Attribute 
    { 
        internal string name;
        public SolvationMethodAnalysisWorkName(string name) { this.name = name; }
    }

    /// <summary>
    /// Analysis type's supporting generator-methods.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class)]
    public class CompatibleMatrixGeneratorMethod : Attribute 
    {
        /// <summary>
        /// The generator takes an int and a double and returns a SquareMatrix.
        /// </summary>
        internal Func<int, double, SquareMatrix> meth;
        public CompatibleMatrixGeneratorMethod(Func<int, double, SquareMatrix> meth) { this.meth = meth;    }
    }
}
