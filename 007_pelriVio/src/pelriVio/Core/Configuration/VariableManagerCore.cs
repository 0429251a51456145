/*
 * Converts typed settings to and from the three forms the store handles: 32-bit integers, doubles
 * and strings. SetValue<T> and TryGetValue<T> choose a branch by comparing typeof(T) against a
 * fixed list. Boolean becomes 1 or 0, and Int32 and Double pass through unchanged. Byte, Int16,
 * Int64, Single, Guid, DateTime and String travel as text, with numbers and dates formatted using
 * the invariant culture. GetValueOrDefault<T> sits on top of TryGetValue<T>, and the private typed
 * overloads repeat the same conversions for a fixed parameter type. Each derived class picks its
 * store through the integer passed to the constructor.
 */
using System;
using System.Globalization;

using pelriVio.Core.Common;

namespace pelriVio.Core.Configuration
{
    public abstract partial class VariableManagerCore : IVariableManager
    {
        /// <summary>
        /// Store selector handed in by each derived class: ConfigVariableManager passes 0 and
        /// InMemoryVariableManager passes 1.
        /// </summary>
        private readonly Int32 _variableType;

        protected VariableManagerCore(Int32 variableType)
        {
            _variableType = variableType;
        }



        /// <summary>
        /// Checks the arguments, then takes the first branch whose type equals T exactly; a derived
        /// or nullable type matches none of them and ends in the ArgumentException at the bottom.
        /// </summary>
        public virtual Boolean SetValue<T>(String key, T value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            // ReferenceEquals on the boxed value only catches null references, such as a null
            // string or a Nullable<T> with no value; an ordinary value type never boxes to null.
            if (Object.ReferenceEquals(value, null))
                throw new ArgumentNullException("value");

            if (typeof(T) == typeof(Boolean))
            {
                var typedValue = (Boolean)(object)value;
                // true is stored as 1 and false as 0, the same encoding TryGetValue reads back,
                // where any nonzero integer means true.
                var intValue = typedValue ? 1 : 0;
                return SetValue(key, intValue);
            }

            if (typeof(T) == typeof(Byte))
            {
                var typedValue = (Byte)(object)value;
                // The invariant culture keeps the text the same whatever the machine culture,
                // matching the invariant-culture parse in TryGetValue.
                var actualValue = typedValue.ToString(CultureInfo.InvariantCulture);
                return SetStringValue(key, actualValue);
            }

            if (typeof(T) == typeof(Int16))
            {
                var typedValue = (Int16)(object)value;
                var actualValue = typedValue.ToString(CultureInfo.InvariantCulture);
                return SetStringValue(key, actualValue);
            }

            if (typeof(T) == typeof(Int32))
            {
                var typedValue = (Int32)(object)value;
                var intValue = typedValue;
                // Int32 needs no conversion and is passed on as is; Double below is handled the
                // same way.
                return SetValue(key, intValue);
            }

            if (typeof(T) == typeof(Int64))
            {
                var typedValue = (Int64)(object)value;
                var actualValue = typedValue.ToString(CultureInfo.InvariantCulture);
                return SetStringValue(key, actualValue);
            }

            if (typeof(T) == typeof(Single))
            {
                var typedValue = (Single)(object)value;
                // Single uses the invariant decimal point, so 1.5 is written as "1.5" and not as
                // "1,5" under a comma-decimal culture.
                var actualValue = typedValue.ToString(CultureInfo.InvariantCulture);
                return SetStringValue(key, actualValue);
            }

            if (typeof(T) == typeof(Double))
            {
                var typedValue = (Double)(object)value;
                var doubleValue = typedValue;
                return SetValue(key, doubleValue);
            }

            if (typeof(T) == typeof(Guid))
            {
                var typedValue = (Guid)(object)value;
                // Guid.ToString() gives the hyphenated 32-digit form, which Guid.Parse in
                // TryGetValue accepts.
                var actualValue = typedValue.ToString();
                return SetStringValue(key, actualValue);
            }

            if (typeof(T) == typeof(System.DateTime))
            {
                var typedValue = (DateTime)(object)value;
                // The format keeps seven fractional digits but no offset or Kind, so a UTC value
                // and a local value with the same clock reading produce the same text.
                var actualValue = typedValue.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
                return SetStringValue(key, actualValue);
            }

            if (typeof(T) == typeof(String))
            {
                var typedValue = (String)(object)value;
                var stringValue = typedValue;
                return SetStringValue(key, stringValue);
            }

            var type = typeof(T);
            // Reached for any other T, such as Decimal or UInt32, after every supported type has
            // been checked.
            throw new ArgumentException(String.Format("{0} is not supported!", type));
        }

        /// <summary>
        /// Returns defaultValue only when TryGetValue returns false; an unsupported T, or a stored
        /// value that fails to parse, still throws.
        /// </summary>
        public virtual T GetValueOrDefault<T>(String key, T defaultValue)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            // A separate local leaves defaultValue untouched; safeValue is returned only when the
            // read succeeded.
            T safeValue = default(T);
            var success = TryGetValue(key, ref safeValue);

            if (success)
            {
                return safeValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Uses the same type dispatch as SetValue&lt;T&gt; and reads each type back from the form
        /// SetValue&lt;T&gt; wrote it in. value is assigned only on success, so on false the
        /// caller's variable keeps its prior content.
        /// </summary>
        public virtual Boolean TryGetValue<T>(String key, ref T value)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (typeof(T) == typeof(Boolean))
            {
                Int32 intValue = 0;
                var success = GetValue(key, ref intValue);

                if (success)
                {
                    // Any nonzero integer reads as true, so a stored 2 gives true.
                    var typedValue = intValue != 0;
                    value = (T)(object)typedValue;
                    return true;
                }

                return false;
            }

            if (typeof(T) == typeof(Byte))
            {
                String stringValue = null;
                var success = GetStringValue(key, ref stringValue);

                if (success)
                {
                    // Parse throws instead of returning false when the stored text is not a valid
                    // byte: "300" raises OverflowException and "abc" raises FormatException.
                    var typedValue = Byte.Parse(stringValue, CultureInfo.InvariantCulture);
                    value = (T)(object)typedValue;
                    return true;
                }

                return false;
            }

            if (typeof(T) == typeof(Int16))
            {
                String stringValue = null;
                var success = GetStringValue(key, ref stringValue);

                if (success)
                {
                    var typedValue = Int16.Parse(stringValue, CultureInfo.InvariantCulture);
                    value = (T)(object)typedValue;
                    return true;
                }

                return false;
            }

            if (typeof(T) == typeof(Int32))
            {
                Int32 intValue = 0;
                var success = GetValue(key, ref intValue);

                if (success)
                {
                    value = (T)(object)intValue;
                    return true;
                }

                return false;
            }

            if (typeof(T) == typeof(Int64))
            {
                String stringValue = null;
                var success = GetStringValue(key, ref stringValue);

                if (success)
                {
                    var typedValue = Int64.Parse(stringValue, CultureInfo.InvariantCulture);
                    value = (T)(object)typedValue;
                    return true;
                }

                return false;
            }

            if (typeof(T) == typeof(Single))
            {
                String stringValue = null;
                var success = GetStringValue(key, ref stringValue);

                if (success)
                {
                    var typedValue = FloatUtils.Parse(stringValue);
                    value = (T)(object)typedValue;
                    return true;
                }

                return false;
            }

            if (typeof(T) == typeof(Double))
            {
                Double doubleValue = 0;
                var success = GetValue(key, ref doubleValue);

                if (success)
                {
                    value = (T)(object)doubleValue;
                    return true;
                }

                return false;
            }

            if (typeof(T) == typeof(System.DateTime))
            {
                var dateTimeValue = new DateTime();
                // Unlike the other branches, DateTime goes through the private GetValue(ref
                // DateTime) overload below, which parses the stored text.
                var success = GetValue(key, ref dateTimeValue);

                if (success)
                {
                    value = (T)(object)dateTimeValue;
                    return true;
                }

                return false;
            }

            if (typeof(T) == typeof(Guid))
            {
                var guidValue = new Guid();
                String stringValue = null;
                var success = GetStringValue(key, ref stringValue);

                if (success)
                {
                    // Guid.Parse throws FormatException on text that is not a GUID, so such a
                    // stored value is not reported as false.
                    guidValue = Guid.Parse(stringValue);
                    value = (T)(object)guidValue;
                    return true;
                }

                return false;
            }

            if (typeof(T) == typeof(String))
            {
                String stringValue = null;
                var success = GetStringValue(key, ref stringValue);

                if (success)
                {
                    value = (T)(object)stringValue;
                    return true;
                }

                return false;
            }

            var type = typeof(T);
            throw new ArgumentException(String.Format("{0} is not supported!", type));
        }

        /// <summary>
        /// The private setters below repeat the per-type conversions of SetValue&lt;T&gt; for a
        /// known parameter type. Each one writes text through SetStringValue, except Boolean, which
        /// is passed on as the Int32 1 or 0.
        /// </summary>
        private Boolean SetValue(String key, Boolean value)
        {
            var intValue = value ? 1 : 0;
            return SetValue(key, intValue);
        }

        private Boolean SetValue(String key, Byte value)
        {
            var typedValue = value;
            var actualValue = typedValue.ToString(CultureInfo.InvariantCulture);
            return SetStringValue(key, actualValue);
        }

        private Boolean SetValue(String key, Int16 value)
        {
            var typedValue = value;
            var actualValue = typedValue.ToString(CultureInfo.InvariantCulture);
            return SetStringValue(key, actualValue);
        }

        private Boolean SetValue(String key, Int64 value)
        {
            var typedValue = value;
            var actualValue = typedValue.ToString(CultureInfo.InvariantCulture);
            return SetStringValue(key, actualValue);
        }

        private Boolean SetValue(String key, Single value)
        {
            var typedValue = value;
            var actualValue = typedValue.ToString(CultureInfo.InvariantCulture);
            return SetStringValue(key, actualValue);
        }

        private Boolean SetValue(String key, DateTime value)
        {
            var actualValue = value.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
            return SetStringValue(key, actualValue);
        }

        private Boolean SetValue(String key, Guid value)
        {
            var actualValue = value.ToString();
            return SetStringValue(key, actualValue);
        }

        /// <summary>
        /// The getters mirror those conversions: each one reads the stored form, parses it (with
        /// the invariant culture where a culture is passed) and assigns value only on success.
        /// </summary>
        private Boolean GetValue(String key, ref Boolean value)
        {
            Int32 intValue = 0;
            if (GetValue(key, ref intValue))
            {
                var typedValue = intValue != 0;
                value = typedValue;
                return true;
            }

            return false;
        }

        private Boolean GetValue(String key, ref Byte value)
        {
            String typedValue = null;
            if (GetStringValue(key, ref typedValue))
            {
                var actualValue = Byte.Parse(typedValue, CultureInfo.InvariantCulture);
                value = actualValue;
                return true;
            }

            return false;
        }

        private Boolean GetValue(String key, ref Int16 value)
        {
            String typedValue = null;
            if (GetStringValue(key, ref typedValue))
            {
                var actualValue = Int16.Parse(typedValue, CultureInfo.InvariantCulture);
                value = actualValue;
                return true;
            }

            return false;
        }

        private Boolean GetValue(String key, ref Int64 value)
        {
            String typedValue = null;
            if (GetStringValue(key, ref typedValue))
            {
                var actualValue = Int64.Parse(typedValue, CultureInfo.InvariantCulture);
                value = actualValue;
                return true;
            }

            return false;
        }

        private Boolean GetValue(String key, ref Single value)
        {
            String typedValue = null;
            if (GetStringValue(key, ref typedValue))
            {
                var actualValue = FloatUtils.Parse(typedValue);
                value = actualValue;
                return true;
            }

            return false;
        }

        private Boolean GetValue(String key, ref DateTime value)
        {
            String stringValue = null;
            if (GetStringValue(key, ref stringValue))
            {
                // Text written by SetValue has no offset, so the parsed result has
                // DateTimeKind.Unspecified whatever Kind was saved.
                var actualValue = DateTime.Parse(stringValue, CultureInfo.InvariantCulture);
                value = actualValue;
                return true;
            }

            return false;
        }

        private Boolean GetValue(String key, ref Guid value)
        {
            String stringValue = null;
            if (GetStringValue(key, ref stringValue))
            {
                var actualValue = Guid.Parse(stringValue);
                value = actualValue;
                return true;
            }

            return false;
        }
    }
}
