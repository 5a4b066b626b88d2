/*
 * Four serializable exception types that carry the data of a failed solve (a vector length, a row
 * and column pair, or nothing) and compare by that data rather than by reference. Each type
 * implements IStructuralEquatable in the same way. Equals(object) forwards Exceptions to
 * Equals(Exception), which checks the exact type and compares the payload. GetHashCode() hands the
 * F# GenericEqualityComparer to the comparer overload, which ignores it and mixes the fields with
 * a fixed constant. So two instances of one type with equal data are equal and hash alike, and a
 * type without data matches any instance of itself.
 */
using System;
using System.Collections;

namespace NumericalData.Exceptions
{
    /// <summary>
    /// Exception for system of linear algebraic equation's vector containing wrong amount of components.
    /// </summary>
    [Serializable]
    public class SLAESystemVectorDimentionException : Exception, IStructuralEquatable
    {
        /// <summary>
        /// Length of the offending vector; the SLAE constructor passes vector.Length here when it
        /// differs from the matrix's row count.
        /// </summary>
        internal int Dimension;
        public SLAESystemVectorDimentionException(int data0) { Dimension = data0; }
        /// <summary>
        /// Leaves Dimension at 0, so it equals any instance built with a length of 0.
        /// </summary>
        public SLAESystemVectorDimentionException() { }
        protected SLAESystemVectorDimentionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        public int Data0 { get { return this.Dimension; } }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            // Starting from 0 makes both shifts 0, so the result is simply the constant plus
            // Data0; for Data0 = 5 it is -1640531522. The arithmetic wraps in the default
            // unchecked context.
            var hashCode = 0;
            hashCode = (-1640531527 + (Data0 + ((hashCode << 6) + (hashCode >> 2))));
            return hashCode;
        }

        public override int GetHashCode()
        {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The comparer is ignored, and anything that is not an Exception, null included, gives
        /// false.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (obj is Exception casted)
            {
                return (casted is SLAESystemVectorDimentionException other) && (Data0 == other.Data0);
            }
            else
                return false;
        }

        /// <summary>
        /// The type test passes for this type and for its subclasses, and then only Dimension is
        /// compared; Message and the stack trace play no part.
        /// </summary>
        public bool Equals(System.Exception obj)
        {
            if (obj == null) return false;
            if (!(obj is SLAESystemVectorDimentionException casted)) return false;
            return ((this.Data0 == casted.Data0));
        }

        /// <summary>
        /// Non-Exception arguments, null included, return false without reaching the typed
        /// overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Exception)
                return this.Equals((Exception)obj);
            else
                return false;
        }
    }

    /// <summary>
    /// Exception for system of linear algebraic equations, which has zero as initial matrix's maximum absolute value's element.
    /// </summary>
    [Serializable]
    public class SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException : Exception, IStructuralEquatable
    {
        /// <summary>
        /// Row index i and column maxIndex where the Yakobi distribution search found a zero as the
        /// row's chosen largest element.
        /// </summary>
        internal int Row;
        internal int Column;
        public SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException(int data0, int data1) { Row = data0; Column = data1; }
        public SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException() { }
        protected SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        public int Data0 { get { return this.Row; } }
        public int Data1 { get { return this.Column; } }

        /// <summary>
        /// Data1 is mixed in first and the shifted result then feeds the Data0 step, so swapping
        /// row and column generally changes the hash.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            var hashCode = 0;
            hashCode = (-1640531527 + (Data1 + ((hashCode << 6) + (hashCode >> 2))));
            hashCode = (-1640531527 + (Data0 + ((hashCode << 6) + (hashCode >> 2))));
            return hashCode;
        }

        public override int GetHashCode()
        {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (obj is Exception casted)
            {
                // Both the row and the column must match.
                return (casted is SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException other) && (Data0 == other.Data0) && (Data1 == other.Data1);
            }
            else
                return false;
        }

        public bool Equals(System.Exception obj)
        {
            if (obj == null) return false;
            if (!(obj is SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException casted)) return false;
            return ((this.Data0 == casted.Data0) && (this.Data1 == casted.Data1));
        }

        public override bool Equals(object obj)
        {
            if (obj is Exception)
                return this.Equals((Exception)obj);
            else
                return false;
        }
    }

    /// <summary>
    /// Exception for system of linear algebraic equations, which initial matrix can't be solved with choosen method.
    /// </summary>
    [Serializable]
    public class SLAEInitialMatrixCantBeSolvedException : Exception, IStructuralEquatable
    {
        /// <summary>
        /// Thrown by the Yakobi method when the rearranged matrix's MRate exceeds 1; it has no
        /// payload.
        /// </summary>
        public SLAEInitialMatrixCantBeSolvedException() { }
        protected SLAEInitialMatrixCantBeSolvedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            // Every instance hashes to 0, which agrees with Equals treating all instances of this
            // type as equal.
            return 0;
        }

        public override int GetHashCode()
        {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (obj is Exception casted)
            {
                return casted is SLAEInitialMatrixCantBeSolvedException;
            }
            else
                return false;
        }

        public bool Equals(System.Exception obj)
        {
            if (obj == null) return false;
            if (!(obj is SLAEInitialMatrixCantBeSolvedException)) return false;
            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj is Exception)
                return this.Equals((Exception)obj);
            else
                return false;
        }
    }

    /// <summary>
    /// Exception for StatisticsAnswerFactory.
    /// </summary>
    [Serializable]
    public class StatisticsAnswerHasInconvertibleProperties : Exception, IStructuralEquatable
    {
        /// <summary>
        /// Carries no data, so equality depends only on the type, exactly as in the previous class.
        /// </summary>
        public StatisticsAnswerHasInconvertibleProperties() { }
        protected StatisticsAnswerHasInconvertibleProperties(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            return 0;
        }

        public override int GetHashCode()
        {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (obj is Exception casted)
            {
                return casted is StatisticsAnswerHasInconvertibleProperties;
            }
            else
                return false;
        }

        public bool Equals(System.Exception obj)
        {
            if (obj == null) return false;
            if (!(obj is StatisticsAnswerHasInconvertibleProperties)) return false;
            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj is Exception)
                return this.Equals((Exception)obj);
            else
                return false;
        }
    }
}
