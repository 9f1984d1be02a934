/*
 * Holds one configured conversion: a source type, a target type and the converter type to use
 * between them. Equality and the hash code depend only on source and target. The static
 * GetHashCode overload lets callers build the same table key without creating an entry.
 */
using System;
using BackupAgent.Reflection.Convertion;
using System.Diagnostics;

namespace BackupAgent.Reflection.Configuration
{
    internal sealed class ConvertionHash
    {
		private Type source, target, converterType;
		private IConverter converter;

		public ConvertionHash(Type source, Type target, Type converter)
		{
			// The check looks only for an implemented interface with IConverter's simple name.
			Trace.Assert(converter.GetInterface(typeof(IConverter).Name) != null, "converter must support IConverter interface");
			
			this.source = source;
			this.target = target;
			this.converterType = converter;
		}

		public Type Source
		{
			get
			{
				return source;
			}
		}

		public Type Target
		{
			get
			{
				return target;
			}
		}

		public Type ConverterType
		{
			get
			{
				return converterType;
			}
		}

		public IConverter Converter
		{
			get
			{
				// The converter is created on first use and cached, so every lookup through this
				// entry shares one converter instance.
				if (converter == null)
					converter = Activator.CreateInstance(converterType) as IConverter;

				return converter;
			}
		}

		public override bool Equals(object obj)
		{
			bool result = false;
			
			if (obj is ConvertionHash)
			{
				ConvertionHash other = obj as ConvertionHash;

				result = (this.Source.Equals(other.Source) && this.Target.Equals(other.Target));
			}
			else
				result = base.Equals(obj);

			return result;
		}

		public override int GetHashCode()
		{
			return ConvertionHash.GetHashCode(source, target);
		}

		internal static int GetHashCode(Type source, Type target)
		{
			return (source.GetHashCode() * 31) ^ target.GetHashCode();
		}
	}
}
