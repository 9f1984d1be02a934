/*
 * Tries each of these in turn: direct assignment, case-insensitive enum parsing from strings,
 * parsing the value's text as DateTime, float or double, and finally IConvertible.ToType with the
 * current culture. Any failure returns the supplied default, except DateTime, which ends at
 * DateTime.MinValue. Target types that match none of these cases also get the default.
 */
namespace BackupAgent.Reflection.Convertion
{
    public class DefaultConverter : IConverter
    {
        #region IConverter Members

        object IConverter.Convert(object value, System.Type target, object @default)
        {
            // value must not be null; ConvertationManager calls converters only with a non-null
            // value.
            System.Type valueType = value.GetType();
            object valueResult = @default;

            if (target.IsAssignableFrom(valueType))
            {
                valueResult = value;
            }
            else if ((target.IsEnum && value is string))
            {
                try
                {
                    // Example: converting "friday" to DayOfWeek yields DayOfWeek.Friday because
                    // ignoreCase is true.
                    valueResult = System.Enum.Parse(target, value.ToString(), true);
                }
                catch (System.Exception)
                {
                    valueResult = @default;
                }
            }
            else if (target.ToString().Equals("System.DateTime"))
            {
                try
                {
                    // The invariant culture is tried first and nl-NL second, so text the invariant
                    // culture rejects gets another attempt. If both fail the result is
                    // DateTime.MinValue, not the default.
                    valueResult = System.DateTime.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.Exception)
                {
                    try
                    {
                        valueResult = System.DateTime.Parse(value.ToString(), new System.Globalization.CultureInfo("nl-NL"));
                    }
                    catch (System.Exception)
                    {
                        valueResult = System.DateTime.MinValue;
                    }
                }
            }
            else if (target.ToString().Equals("System.Single"))
            {
                try
                {
                    // With the invariant culture, "1.5" always parses as 1.5 whatever the
                    // machine's culture is.
                    valueResult = float.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.Exception)
                {
                    valueResult = @default;
                }
            }
            else if (target.ToString().Equals("System.Double"))
            {
                try
                {
                    valueResult = double.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.Exception)
                {
                    valueResult = @default;
                }

            }
            else if (value is System.IConvertible)
            {
                try
                {
                    valueResult = (value as System.IConvertible).ToType(target, System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (System.Exception)
                {
                    valueResult = @default;
                }
            }

            return valueResult;
        }

        #endregion
    }
}
