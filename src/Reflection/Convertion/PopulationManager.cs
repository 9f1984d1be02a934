/*
 * Chooses and applies the populator that moves a value into a WinForms control and back. Unless a
 * populator is passed in, the search walks from the control's runtime type up through its base
 * types to Control. At each level it checks ConvertionConfiguration first and then
 * StandartPopulatorsManager, and it ends at DefaultPopulator.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace BackupAgent.Reflection.Convertion
{
	public sealed class PopulationManager
	{
        #region Private Methods

        public static readonly IPopulator DefaultPopulator = new DefaultPopulator();

		/// <summary>
		/// Example with no configured entries: for a ComboBox and Int32 nothing matches at
		/// ComboBox, so the recursion moves to ListControl and finds ListControlIndexPopulator. A
		/// TextBox reaches Control without a match and gets DefaultPopulator.
		/// </summary>
		private static IPopulator GetPopulator(System.Type controlType, System.Type valueType)
		{
			IPopulator result = null;
			
			if (controlType != null)
			{
				result = Configuration.ConvertionConfiguration.Populator(controlType, valueType);
				if (result == null)
					result = StandartPopulatorsManager.GetPopulator(controlType, valueType);
			}

			//try find for base
			if ((result == null) && controlType != typeof(Control))
					result = PopulationManager.GetPopulator(controlType.BaseType, valueType);

			//find somethig
			if (result == null)
				result = DefaultPopulator;

			return result;
        }
        #endregion
        #region Public Methods

        public static void Populate(Control control, object value)
		{
			PopulationManager.Populate(control, value, null, null);
		}

		public static void Populate(Control control, object value, IPopulator populator)
		{
			PopulationManager.Populate(control, value, populator, null);
		}

		public static void Populate(Control control, object value, System.Type type)
		{
			PopulationManager.Populate(control, value, null, type);
		}

		public static void Populate(Control control, object value, IPopulator populator, System.Type type)
		{
			Trace.Assert(control != null, "control must not be null");

			if (populator == null)
			{
				// When no declared type is given, the value's runtime type selects the populator;
				// when both are null, only rules that cover the whole control can match.
				if ((type == null) && (value != null))
					type = value.GetType();

				populator = PopulationManager.GetPopulator(control.GetType(), type);
			}
			
			populator.Populate(control, value);
		}

		public static object Retreave(Control control, System.Type type)
		{
			return PopulationManager.Retreave(control, type, null);
		}

		public static object Retreave(Control control, System.Type type, IPopulator populator)
		{
			Trace.Assert(control != null, "control must not be null");
		
			if (populator == null)
			{
				populator = GetPopulator(control.GetType(), type);
				if (populator == null)
					populator = DefaultPopulator;
			}
			
			return populator.Retreave(control, type);
        }
        #endregion
	}
}
