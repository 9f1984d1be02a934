/*
 * Declares a conversion contract that takes a value, a target type and a fallback value.
 */
using System;

namespace BackupAgent.Reflection.Convertion
{
	public interface	IConverter
	{
		object Convert(object value, System.Type target, object @default);
	}
}
