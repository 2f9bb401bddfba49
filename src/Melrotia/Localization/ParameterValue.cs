using System;
using System.Linq;

namespace Melrotia.Localization
{
    public class ParameterValue
    {
        public ParameterValue(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
    }

    /// <summary>
    ///     Creates a typed parameter value.
    /// </summary>
    /// <typeparam name="TValue">Type of Value</typeparam>
    public class ParameterValue<TValue> : ParameterValue
    {
        /// <summary>
        ///     Constructs a parameter value.
        /// </summary>
        public ParameterValue(TValue value)
            : base(value)
        {
        }

        /// <summary>
        ///     Gets associated value.
        /// </summary>
        public TValue TypedValue
        {
            // This cast fails at run time if Value was set elsewhere to something that is not a
            // TValue.
            get { return (TValue)Value; }
            // Setting through this property keeps Value a TValue, so the getter's cast holds.
            set { Value = value; }
        }

        /// <summary>
        ///     Performs an implicit conversion from <see cref="Melrotia.Localization.ParameterValue{TValue}" /> to <typeparamref name="TValue"/>.
        /// </summary>
        /// <param name="pv">The pv.</param>
        /// <returns>
        ///     The result of the conversion.
        /// </returns>
        public static implicit operator TValue(ParameterValue<TValue> pv)
        {
            // Converting a null wrapper throws NullReferenceException here rather than yielding
            // default(TValue).
            return pv.TypedValue;
        }
    }
}
