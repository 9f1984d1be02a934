/*
 * Shows a value as the control's Text, and reads it back by converting Text to the requested type
 * with IConvertible and the current culture.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace BackupAgent.Reflection.Convertion
{
    public class DefaultPopulator : IPopulator
    {
        #region IPopulator Members

        void IPopulator.Populate(Control control, object value)
        {
            Trace.Assert(control != null,"control must not be null");
			
            // A null value clears the control's text.
            if (value == null)
            {
                control.Text = "";
                return;
            }

            control.Text = value.ToString();
        }
		
        object IPopulator.Retreave(Control control, System.Type type)
        {
            Trace.Assert(control != null, "control must not be null");
			
            object value = null;
			
            // With no requested type the text is not read and null is returned.
            if (type != null)
                value = (control.Text as System.IConvertible).ToType(type, System.Globalization.CultureInfo.CurrentCulture);

            return value;
        }
        #endregion
    }
}
