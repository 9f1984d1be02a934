/*
 * Holds one configured population rule: a control type, the value type it shows and the populator
 * type. Its static GetHashCode overload is the key scheme shared with StandartPopulatorsManager,
 * where a null value type stands for a rule that covers the whole control.
 */
using System;
using System.Diagnostics;
using BackupAgent.Reflection.Convertion;

namespace BackupAgent.Reflection.Configuration
{
    internal sealed class PopulationHash
    {
		private Type control, instance, populatorType;
		private IPopulator populator;

		public PopulationHash(Type control, Type instance, Type populator)
		{
			Trace.Assert(populator.GetInterface(typeof(IPopulator).Name) != null, "populator must support IPopulator interface");
			
			this.control = control;
			this.instance = instance;
			this.populatorType = populator;
		}

		public Type Control
		{
			get
			{
				return control;
			}
		}

		public Type Instance
		{
			get
			{
				return instance;
			}
		}

		public Type PopulatorType
		{
			get
			{
				return populatorType;
			}
		}

		public IPopulator Populator
		{
			get
			{
				// The populator is created once and cached for this entry.
				if (populator == null)
					populator = Activator.CreateInstance(populatorType) as IPopulator;

				return populator;
			}
		}

		public override bool Equals(object obj)
		{
			bool result = false;
			
			if (obj is PopulationHash)
			{
				PopulationHash other = obj as PopulationHash;

				result = (this.Instance.Equals(other.Instance) && this.Control.Equals(other.Control));
			}
			else
				result = base.Equals(obj);

			return result;
		}
		
		public override int GetHashCode()
		{
			return PopulationHash.GetHashCode(control, instance);
		}

		internal static int GetHashCode(Type control, Type instance)
		{
			if (instance != null)
			{
				// Example: TextBox with Int32 hashes the string
				// "System.Windows.Forms.TextBox$$$System.Int32". With a null instance type only
				// the control's full name is hashed, which gives a separate key.
				string key = control.FullName + "$$$" + instance.FullName;
				return key.GetHashCode();
			}
			else
				return control.FullName.GetHashCode();
		}
    }
}
