/*
 * Offers a typed get/set surface over a key/value store whose values are handled as strings. The
 * public generic SetValue and TryGetValue check for nulls, then branch on typeof(T) to a private
 * overload for bool, byte, short, int, long, float, double, Guid, DateTime or string. Any other T
 * throws ArgumentException. Byte, short, long, float, DateTime and Guid values are formatted with
 * the invariant culture on write and parsed back from the string on read, while bool goes through
 * the int overload as 0 or 1. GetValueOrDefault builds on TryGetValue.
 */
using System;
using System.Globalization;
using pelriVio.Core.Common;

namespace pelriVio.Core.Configuration
{
    /// <summary>
    /// Base class implementation of <see cref="IVariableManager" />
    /// </summary>
    public abstract partial class VariableManagerCore : IVariableManager
    {
        /// <summary>
        /// Set only by the constructor. ConfigVariableManager passes ConfigVariables and
        /// InMemoryVariableManager passes Memory.
        /// </summary>
        private VariableType _variableType;

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableManagerCore" /> class.
        /// </summary>
        /// <param name="variableType">Type of the variable.</param>
        protected VariableManagerCore(VariableType variableType)
        {
            _variableType = variableType;
        }

        #region IVariableManager Implementations

        /// <summary>
        /// For a non-nullable value type T the null check on value never fires, so only a null
        /// string or other reference is rejected here. Each branch casts through object because a T
        /// cannot be cast straight to a concrete type. The unboxing cannot fail, since typeof(T)
        /// has already matched exactly.
        /// </summary>
        public virtual bool SetValue<T>(string key, T value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

          if (typeof(T) == typeof(bool)) return SetValue(key, (bool)(object)value);
          if (typeof(T) == typeof(byte)) return SetValue(key, (byte)(object)value);
          if (typeof(T) == typeof(short)) return SetValue(key, (short)(object)value);
          if (typeof(T) == typeof(int)) return SetValue(key, (int)(object)value);
          if (typeof(T) == typeof(long)) return SetValue(key, (long)(object)value);
          if (typeof(T) == typeof(float)) return SetValue(key, (float)(object)value);
          if (typeof(T) == typeof(double)) return SetValue(key, (double)(object)value);
          if (typeof(T) == typeof(Guid)) return SetValue(key, (Guid)(object)value);
          if (typeof(T) == typeof(DateTime)) return SetValue(key, (DateTime)(object)value);
          if (typeof(T) == typeof(string)) return SetValue(key, (string)(object)value);

           // Matching is on exact types only, so int?, enums and any other type end here. For
           // example, SetValue<int?>("k", 5) throws even though int is supported.
           throw new ArgumentException(string.Format("{0} is not supported!", typeof(T)));
        }

        /// <summary>
        /// Returns defaultValue only when TryGetValue reports false. An unsupported T still throws
        /// ArgumentException, and stored text that fails to parse throws from the parse call
        /// instead of falling back to the default.
        /// </summary>
        public virtual T GetValueOrDefault<T>(string key, T defaultValue)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // Only a placeholder; it is overwritten when the lookup succeeds.
            T value = default(T);
            if (TryGetValue(key, ref value))
            {
                return value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Each branch reads into a typed local, because a ref T cannot be passed where a ref bool
        /// or ref int is expected. The caller's value is assigned only after that typed lookup
        /// returns true, so a missing key leaves it unchanged.
        /// </summary>
        public virtual bool TryGetValue<T>(string key, ref T value)
        {
            string tempValue = null;

            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

          if (typeof(T) == typeof(bool)) { bool tempBool = false; if (TryGetValue(key, ref tempBool)) { value = (T)(object)tempBool; return true; } return false; }
          if (typeof(T) == typeof(byte)) { byte tempByte = 0; if (TryGetValue(key, ref tempByte)) { value = (T)(object)tempByte; return true; } return false; }
          if (typeof(T) == typeof(short)) { short tempShort = 0; if (TryGetValue(key, ref tempShort)) { value = (T)(object)tempShort; return true; } return false; }
          if (typeof(T) == typeof(int)) { int tempInt = 0; if (TryGetValue(key, ref tempInt)) { value = (T)(object)tempInt; return true; } return false; }
          if (typeof(T) == typeof(long)) { long tempLong = 0; if (TryGetValue(key, ref tempLong)) { value = (T)(object)tempLong; return true; } return false; }
          if (typeof(T) == typeof(float)) { float tempFloat = 0; if (TryGetValue(key, ref tempFloat)) { value = (T)(object)tempFloat; return true; } return false; }
          if (typeof(T) == typeof(double)) { double tempDouble = 0; if (TryGetValue(key, ref tempDouble)) { value = (T)(object)tempDouble; return true; } return false; }
          if (typeof(T) == typeof(DateTime)) { DateTime tempDateTime = default(DateTime); if (TryGetValue(key, ref tempDateTime)) { value = (T)(object)tempDateTime; return true; } return false; }
          if (typeof(T) == typeof(Guid)) { Guid tempGuid = default(Guid); if (TryGetValue(key, ref tempGuid)) { value = (T)(object)tempGuid; return true; } return false; }

          if (typeof(T) == typeof(string)) { tempValue = null; if (TryGetValue(key, ref tempValue)) { value = (T)(object)tempValue; return true; } return false; }


            throw new ArgumentException(string.Format("{0} is not supported!", typeof(T)));
        }

        #endregion IVariableManager Implementations

        #region Private Methods

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool SetValue(string key, bool value)
        {
            // Any nonzero int reads back as true in the bool TryGetValue, so a stored 0 or 1
            // round-trips, and a stored 7 would also read as true.
            int boolAsInt = value == false ? 0 : 1;

            return SetValue(key, boolAsInt);
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool SetValue(string key, byte value)
        {
            // The invariant culture keeps the text independent of the thread's culture and matches
            // the invariant byte.Parse used on read. GC.KeepAlive only keeps this instance
            // reachable until the write has returned.
            bool result = SetValue(key, value.ToString(CultureInfo.InvariantCulture));

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool SetValue(string key, short value)
        {
            bool result = SetValue(key, value.ToString(CultureInfo.InvariantCulture));

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool SetValue(string key, long value)
        {
            bool result = SetValue(key, value.ToString(CultureInfo.InvariantCulture));

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool SetValue(string key, float value)
        {
            // Invariant formatting always uses '.' as the decimal separator, so 1.5f is written as
            // "1.5" whatever the current culture.
            bool result = SetValue(key, value.ToString(CultureInfo.InvariantCulture));

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool SetValue(string key, DateTime value)
        {
            // Writes year-month-day, a literal T, then hours, minutes, seconds and seven
            // fractional digits, so half a second ends in .5000000. No offset or Kind marker is
            // written, so DateTime.Parse on read returns a value of Unspecified kind.
            bool result = SetValue(key, value.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff", CultureInfo.InvariantCulture));

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool SetValue(string key, Guid value)
        {
            // The parameterless Guid.ToString gives the 36-character hyphenated form, which
            // Guid.Parse accepts on read.
            bool result = SetValue(key, value.ToString());

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool TryGetValue(string key, ref bool value)
        {
            bool result = false;
            int intValue = 0;

            if (TryGetValue(key, ref intValue))
            {
                Int32 tempBoolAsInt = intValue;
                // Zero maps to false and every other int maps to true.
                value = tempBoolAsInt == 0 ? false : true;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool TryGetValue(string key, ref byte value)
        {
            bool result = false;

          string tempString = null;
          if (TryGetValue(key, ref tempString))
            {
                // A value that is present but not valid does not return false. Non-numeric text
                // throws FormatException, and text outside 0 to 255, such as "300", throws
                // OverflowException.
                value = byte.Parse(tempString, CultureInfo.InvariantCulture);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool TryGetValue(string key, ref short value)
        {
          string tempString = null;

            bool result = false;
            if (TryGetValue(key, ref tempString))
            {
              // As with byte, out-of-range text outside -32768 to 32767 throws OverflowException
              // rather than returning false.
              value = short.Parse(tempString, CultureInfo.InvariantCulture);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool TryGetValue(string key, ref long value)
        {
          string tempString = null;

            bool result = false;

            if (TryGetValue(key, ref tempString))
            {
              // Parses the invariant text written by SetValue(long). Text that is not a valid long
              // throws rather than returning false.
              value = long.Parse(tempString, CultureInfo.InvariantCulture);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool TryGetValue(string key, ref float value)
        {
          string tempString = null;

            bool result = false;

            if (TryGetValue(key, ref tempString))
            {
              value = FloatUtils.Parse(tempString);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool TryGetValue(string key, ref DateTime value)
        {
          string tempString = null;

            bool result = false;

            if (TryGetValue(key, ref tempString))
            {
              // Invariant-culture parsing accepts the ISO-style layout written by
              // SetValue(DateTime). Unparseable text throws FormatException.
              value = DateTime.Parse(tempString, CultureInfo.InvariantCulture);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool TryGetValue(string key, ref Guid value)
        {
          string tempString = null;

            bool result = false;

            if (TryGetValue(key, ref tempString))
            {
              // Guid.Parse is culture-independent and throws FormatException for text that is not
              // a GUID.
              value = Guid.Parse(tempString);
                result = true;
            }

            return result;
        }

        #endregion Private Methods
    }
}
