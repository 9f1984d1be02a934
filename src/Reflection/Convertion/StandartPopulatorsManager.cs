/*
 * Holds the built-in populators and the WinForms control populators themselves. The static
 * constructor fills one table keyed by PopulationHash codes, with one shared instance per
 * registration. GetPopulator looks up an exact control type, first with the value type and then
 * with the key that covers the whole control. PopulationManager supplies the walk through base
 * types, so entries registered for ListControl serve ComboBox and ListBox. Integer values on a
 * ListControl are treated as indexes, while other values are matched by item text.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using BackupAgent.Reflection.Configuration;

namespace BackupAgent.Reflection.Convertion
{
    internal class StandartPopulatorsManager
    {
        #region Private Methods

        /// <summary>
        /// Maps PopulationHash.GetHashCode(control, value type) to a populator instance, and is
        /// filled by the static constructor.
        /// </summary>
        static readonly Hashtable populators;

        static StandartPopulatorsManager()
        {
            populators = new Hashtable();
            StandartPopulatorsManager.RegisterStandardPopulators();
        }
		
        public static IPopulator GetPopulator(Type controlType, Type valueType)
        {
            IPopulator result = (IPopulator)populators[PopulationHash.GetHashCode(controlType, valueType)];
            // Example: ListControl with String has no specific entry, so the key for the whole
            // ListControl returns ListControlPopulator.
            if (result == null)
                result = (IPopulator)populators[PopulationHash.GetHashCode(controlType, null)];

            return result;
        }
        
		private static void RegisterPopulatorMultiple(Type controlType, Type[] valueTypes, Type populator)
        {
            foreach (Type valueType in valueTypes)
                RegisterPopulator(controlType, valueType, populator);
        }

		private static void RegisterPopulator(Type controlType, Type valueType, Type populator)
		{
			int key = PopulationHash.GetHashCode(controlType, valueType);
			populators[key] = Activator.CreateInstance(populator);
		}

		private static void RegisterStandardPopulators()
        {
            Type[] integerTypes  = new Type[] { typeof(int), typeof(short), typeof(long), typeof(uint), typeof(ushort), typeof(ulong) };

            RegisterPopulator(typeof(CheckBox), null, typeof(CheckBoxPopulator));
            // Integer values on list controls select by index, while other value types fall to the
            // ListControlPopulator registered next for the whole control.
            RegisterPopulatorMultiple(typeof(ListControl), integerTypes, typeof(ListControlIndexPopulator));
            RegisterPopulator(typeof(ListControl), null, typeof(ListControlPopulator));
            RegisterPopulator(typeof(NumericUpDown), null, typeof(NumericUpDownPopulator));
            RegisterPopulator(typeof(DomainUpDown), null, typeof(DomainUpDownPopulator));
        }
        #endregion
    }

    public class CheckBoxPopulator : IPopulator
    {
        #region IPopulator Members

        void IPopulator.Populate(Control control, object value)
        {
            // A null value unchecks the box. Other values convert to bool with the current
            // culture, and values without IConvertible convert through their string.
            bool result = false;
            if (value != null)
            {
                System.IConvertible tryValue = (value as System.IConvertible);
                if (tryValue == null)
                    tryValue = value.ToString();
                result = tryValue.ToBoolean(System.Globalization.CultureInfo.CurrentCulture);
            }

            (control as CheckBox).Checked = result;
        }

        object IPopulator.Retreave(Control control, Type type)
        {
            // The Checked state is returned converted to the requested type, for example 1 for
            // Int32 when checked.
            return ((control as CheckBox).Checked as System.IConvertible).ToType(type, System.Globalization.CultureInfo.CurrentCulture);
        }
        #endregion
    }

    public class NumericUpDownPopulator : IPopulator
    {
        #region IPopulator Members

        void IPopulator.Populate(Control control, object value)
        {
            // A null value leaves result at zero, and zero is then assigned to Value.
            decimal result = 0;
            if (value != null)
            {
                System.IConvertible tryValue = (value as System.IConvertible);
                if (tryValue == null)
                {
                    string groupSeperator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator;
                    string decimalSeperator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                    // Values without IConvertible are taken as text with the currency group
                    // separator replaced by the currency decimal separator; with "," and "." as
                    // those separators, "2,5" becomes "2.5".
                    string testValue = value.ToString().Replace(groupSeperator, decimalSeperator);

                    tryValue = testValue;
                }

                // With no decimal places the value is read as Int32 and clamped to
                // Minimum..Maximum; example: with Maximum 100, a value of 250 sets 100.
                if ((control as NumericUpDown).DecimalPlaces == 0)
                {
                    if (tryValue.ToInt32(System.Globalization.CultureInfo.CurrentCulture) > (control as NumericUpDown).Maximum)
                        result = (control as NumericUpDown).Maximum;
                    else if (tryValue.ToInt32(System.Globalization.CultureInfo.CurrentCulture) < (control as NumericUpDown).Minimum)
                        result = (control as NumericUpDown).Minimum;
                    else
                        result = tryValue.ToInt32(System.Globalization.CultureInfo.CurrentCulture);
                }
                else
                {
                    string groupSeperator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator;
                    string decimalSeperator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;

                    // Here the value's text is parsed as decimal with the current culture, after
                    // the same separator replacement, and then clamped the same way.
                    decimal resultDecimal = decimal.Parse(tryValue.ToString().Replace(groupSeperator, decimalSeperator));
                    if (resultDecimal > (control as NumericUpDown).Maximum)
                        result = (control as NumericUpDown).Maximum;
                    else if (resultDecimal < (control as NumericUpDown).Minimum)
                        result = (control as NumericUpDown).Minimum;
                    else
                        result = resultDecimal;
                }
            }

            (control as NumericUpDown).Value = result;
        }

        object IPopulator.Retreave(Control control, Type type)
        {
            return ((control as NumericUpDown).Value as System.IConvertible).ToType(type, System.Globalization.CultureInfo.CurrentCulture);
        }
        #endregion
    }

    public class DomainUpDownPopulator : IPopulator
    {
        #region IPopulator Members

        void IPopulator.Populate(Control control, object value)
        {
            // The value is read as an index into Items, and a null value means index 0.
            int result = 0;
            DomainUpDown upDown = control as DomainUpDown;

            if (value != null)
            {
                System.IConvertible tryValue = (value as System.IConvertible);
                if (tryValue == null)
                    tryValue = value.ToString();
                result = tryValue.ToInt32(System.Globalization.CultureInfo.CurrentCulture);
            }

            // An index outside the item range leaves the current selection unchanged; example: 5
            // with three items does nothing.
            if ((result >= 0) && (result < upDown.Items.Count))
                upDown.SelectedIndex = result;
        }

        object IPopulator.Retreave(Control control, Type type)
        {
            // Returns the selected index, not the item, converted to the requested type.
            return ((control as DomainUpDown).SelectedIndex as System.IConvertible).ToType(type, System.Globalization.CultureInfo.CurrentCulture);
        }
        #endregion
    }

    public class ListControlPopulator : IPopulator
    {
        /// <summary>
        /// ListControl itself has no Items property, so the property is looked up by name on the
        /// runtime type, such as ListBox or ComboBox.
        /// </summary>
        private const string ItemsPropertyName = "Items";
        
		void IPopulator.Populate(Control control, object value)
        {
            ListControl listControl = (control as ListControl);
            System.Reflection.PropertyInfo propertyInfo = ReflectionFacade.GetPropertyInfo(listControl, ListControlPopulator.ItemsPropertyName);

            //find matching item
            if (propertyInfo != null)
            {
                object items = propertyInfo.GetValue(listControl, null);
                foreach (object item in (items as System.Collections.IEnumerable))
                {
                    // Items match by their display text as GetItemText formats it, and the first
                    // match wins; with no match the selection is left unchanged.
                    if (listControl.GetItemText(item) == listControl.GetItemText(value))
                    {
                        System.Collections.IList itemAsList = items as System.Collections.IList;
                        // When Items is an IList the match is selected by position; otherwise it
                        // is selected through SelectedValue.
                        if (itemAsList != null)
                            listControl.SelectedIndex = itemAsList.IndexOf(item);
                        else
                            listControl.SelectedValue = item;

                        break;
                    }
                }
            }
            else
                listControl.SelectedValue = value;
        }

        object IPopulator.Retreave(Control control, Type type)
        {
            // Reads the control's Text, which is the display text of the selection, not the item
            // object.
            return ((control as ListControl).Text as System.IConvertible).ToType(type, System.Globalization.CultureInfo.CurrentCulture);
        }
    }

    public class ListControlIndexPopulator : IPopulator
    {
        #region IPopulator Members

        void IPopulator.Populate(Control control, object value)
        {
            // -1 clears the selection, so a null value deselects; any other value converts to an
            // Int32 index.
            int result = -1;
            if (value != null)
            {
                System.IConvertible tryValue = (value as System.IConvertible);
                if (tryValue == null)
                    tryValue = value.ToString();
                result = tryValue.ToInt32(System.Globalization.CultureInfo.CurrentCulture);
            }

            (control as ListControl).SelectedIndex = result;
        }

        object IPopulator.Retreave(Control control, Type type)
        {
            object result = null;
            int currentIndex = (control as ListControl).SelectedIndex;
            // With nothing selected, null is returned instead of a converted -1.
            if (currentIndex >= 0)
                result = ((currentIndex) as System.IConvertible).ToType(type, System.Globalization.CultureInfo.CurrentCulture);

            return result;
        }
        #endregion
    }
}
