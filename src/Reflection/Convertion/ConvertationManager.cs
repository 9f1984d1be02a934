/*
 * Converts a value to a target type through a single entry point. The converter is chosen in this
 * order: one passed in, then one registered in ConvertionConfiguration for the value's runtime
 * type and the target, then DefaultConverter.
 */
namespace BackupAgent.Reflection.Convertion
{
	public sealed class ConvertationManager
	{
        #region Public Methods

        public static readonly IConverter DefaultConverter = new DefaultConverter();
		
		public static object Convert(object value, System.Type target)
		{
			return ConvertationManager.Convert(value, target, null, null);
		}
		
		public static object Convert(object value, System.Type target, IConverter converter)
		{
			return ConvertationManager.Convert(value, target, converter, null);
		}
		
        public static object Convert(object value, System.Type target, object @default)
		{
			return ConvertationManager.Convert(value, target, null, @default);
		}
		
		public static object Convert(object value, System.Type target, IConverter converter, object @default)
		{
			object result = null;

			// A null value yields null even when a default is supplied, because there is no
			// runtime type to look a converter up by.
			if (value != null)
			{
				System.Type source = value.GetType();
				if (converter == null)
				{
					converter = Configuration.ConvertionConfiguration.Converter(source, target);
					if (converter == null)
						converter = DefaultConverter;
				}

				result = converter.Convert(value, target, @default);
			}

			return result;
        }
        #endregion
    }
}
