namespace BackupAgent.Reflection.Convertion
{
    public class DefaultConverter : IConverter
    {
        #region IConverter Members

        object IConverter.Convert(object value, System.Type target, object @default)
        {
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
                    System.IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;
                    valueResult = System.DateTime.Parse(value.ToString(), formatProvider);
                }
                catch (System.Exception)
                {
                    try
                    {
                        System.IFormatProvider formatProvider = new System.Globalization.CultureInfo("nl-NL");
                        valueResult = System.DateTime.Parse(value.ToString(), formatProvider);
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
                    System.IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;
                    valueResult = float.Parse(value.ToString(), formatProvider);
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
                    System.IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;
                    valueResult = double.Parse(value.ToString(), formatProvider);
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
