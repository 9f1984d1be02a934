using System.Diagnostics;
using System.Windows.Forms;
using BackupAgent.Utils.System.Controls;
using System.Collections.Generic;

namespace BackupAgent.Reflection
{
	/// <summary>
	/// This class issue methods to bind Bin to Bin, Control to a Bin and Bin to Control 
	/// </summary>
	public sealed class Reflector
	{
		/// <summary>
		/// Bind the target property / field values with the same source property / field values
		/// </summary>
		/// <param name="source">The source object</param>
		/// <param name="target">The destination object</param>
		public static void BinToBin(object source, object target)
		{
			BinToBin(source, target, ReflectingMembers.Default);
		}

		/// <summary>
		/// Bind the target property / field values with the same source property / field values based 
		/// on the specified ReflectionFlag
		/// </summary>
		/// <param name="source">The source object</param>
		/// <param name="target">The destination object</param>
		/// <param name="flags">An enum to determine which members to copy</param>
		public static void BinToBin(object source, object target, ReflectingMembers flags)
		{
			Trace.Assert(source != null && target != null, "Both source and target must be assigned");

			// Zero is treated as Default, so a call never copies no members.
			if (flags == 0)
			{
				flags = ReflectingMembers.Default;
			}

			if ((flags & ReflectingMembers.Fields) > 0)
			{
				// Names are taken from source, so members that exist only on target are left
				// untouched. Both objects must allow the member under the same flags.
				List<string> fieldNames = ReflectionFacade.GetFieldNames(source);

				foreach (string fieldName in fieldNames)
				{
					if (ReflectionFacade.CanReflectField(target, fieldName, flags) &&
						ReflectionFacade.CanReflectField(source, fieldName, flags))
					{
						object value = ReflectionFacade.GetFieldValue(source, fieldName);
						ReflectionFacade.SetFieldValue(target, fieldName, value);
					}
				}
			}

			// Fields are copied before properties. If a property setter writes a field that was
			// already copied, the value from the property pass wins.
			if ((flags & ReflectingMembers.Properties) > 0)
			{
				List<string> propertyNames = ReflectionFacade.GetPropertyNames(source);

				foreach (string propertyName in propertyNames)
				{
					if (ReflectionFacade.CanReflectProperty(target, propertyName, flags) &&
						ReflectionFacade.CanReflectProperty(source, propertyName, flags))
					{
						object value = ReflectionFacade.GetPropertyValue(source, propertyName);
						ReflectionFacade.SetPropertyValue(target, propertyName, value);
					}
				}
			}
		}

		/// <summary>
		/// Bind the source property / field name with the same named control and set it's value to control by matching Types
		/// </summary>
		/// <param name="source">The source object</param>
		/// <param name="control">The destination control</param>
		public static void BinToControl(object source, Control control)
		{
			BinToControl(source, control, ReflectingMembers.Default);
		}

		/// <summary>
		/// Load the source property / field name with the same named control and set it Text to control by matching property / field name
		/// </summary>
		/// <param name="source">The source object</param>
		/// <param name="control">The destination control</param>
		/// <param name="flags">An enum to determine which members to copy</param>
		public static void BinToControl(object source, Control control, ReflectingMembers flags)
		{
			Trace.Assert(source != null && control != null, "Both source and target must be assigned");

			if (flags == 0)
			{
				flags = ReflectingMembers.Default;
			}

			if ((flags & ReflectingMembers.Fields) > 0)
			{
				List<string> fieldNames = ReflectionFacade.GetFieldNames(source);

				foreach (string fieldName in fieldNames)
				{
					// Controls are matched by member name under the given control. Members with no
					// matching control are skipped.
					Control c = ControlFacade.GetControl(control, fieldName);						
					if (c != null && ReflectionFacade.CanReflectField(source, fieldName, flags))
					{
						ReflectionFacade.PopulateField(c, source, fieldName);
					}
				}
			}

			if ((flags & ReflectingMembers.Properties) > 0)
			{
				List<string> propertyNames = ReflectionFacade.GetPropertyNames(source);

				foreach (string propertyName in propertyNames)
				{
					Control c = ControlFacade.GetControl(control, propertyName);						
					if (c != null && ReflectionFacade.CanReflectProperty(source, propertyName, flags))
					{
						ReflectionFacade.PopulateProperty(c, source, propertyName);
					}
				}
			}
		}

		/// <summary>
		/// Retreave the value of the source control to bin
		/// </summary>
		/// <param name="control">The source control</param>
		/// <param name="target">The destination binary object</param>
		public static void ControlToBin(Control control, object target)
		{
			ControlToBin(control, target, ReflectingMembers.Default);
		}

		/// <summary>
		/// Retreave the value of the source control to bin
		/// </summary>
		/// <param name="control">The source control</param>
		/// <param name="target">The destination binary object</param>
		/// <param name="flags">An enum to determine which members to copy</param>
		public static void ControlToBin(Control control, object target, ReflectingMembers flags)
		{
			Trace.Assert(target != null && control != null, "Both source and target must be assigned");

			if (flags == 0)
			{
				flags = ReflectingMembers.Default;
			}

			if ((flags & ReflectingMembers.Fields) > 0)
			{
				// Names come from target here, since target is the object that receives the
				// values.
				List<string> fieldNames = ReflectionFacade.GetFieldNames(target);

				foreach (string fieldName in fieldNames)
				{
					Control c = ControlFacade.GetControl(control, fieldName);

					if (c != null && ReflectionFacade.CanReflectField(target, fieldName, flags))
					{
						ReflectionFacade.RetreaveField(c, target, fieldName);
					}
				}
			}

			if ((flags & ReflectingMembers.Properties) > 0)
			{
				List<string> propertyNames = ReflectionFacade.GetPropertyNames(target);

				foreach (string propertyName in propertyNames)
				{
					Control c = ControlFacade.GetControl(control, propertyName);

					if (c != null && ReflectionFacade.CanReflectProperty(target, propertyName, flags))
					{
						ReflectionFacade.RetreaveProperty(c, target, propertyName);
					}
				}
			}

			// Repaints once after all values are set. The BinToControl methods do not repaint.
			control.Invalidate();
		}
	}
}
