/*
 * Loads converter and populator registrations from the child elements of an XML node into two
 * process-wide tables that ConvertationManager and PopulationManager query. A "convertion" element
 * names source, target and converter types, and a "population" element names control, instance and
 * populator types; all of them are resolved with Type.GetType. Because the tables are static,
 * every configuration that is constructed adds to the same tables.
 */
using System.Xml;
using System.Collections;
using System;

using BackupAgent.Reflection.Convertion;

namespace BackupAgent.Reflection.Configuration
{
	public sealed class ConvertionConfiguration
	{
		private static Hashtable convertions = new Hashtable();
		private static Hashtable populations = new Hashtable();
		
		public ConvertionConfiguration(XmlNode configurationNode)
		{
			foreach (XmlNode node in configurationNode.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				// Comment and text nodes are skipped here, and elements with any other name are
				// ignored below.
				if (element == null)
					continue;

				if (element.Name == "convertion")
				{
					ConvertionHash ch = new ConvertionHash(Type.GetType(element.GetAttribute("source")), Type.GetType(element.GetAttribute("target")), Type.GetType(element.GetAttribute("converter")));
					// The key is the integer hash of the source/target pair, so a later entry
					// whose pair hashes the same replaces the earlier one.
					convertions[ch.GetHashCode()] = ch;
				}
				else if (element.Name == "population")
				{
					PopulationHash ph = new PopulationHash(Type.GetType(element.GetAttribute("control")), Type.GetType(element.GetAttribute("instance")), Type.GetType(element.GetAttribute("populator")));
					populations[ph.GetHashCode()] = ph;
				}
			}
		}

		internal static IConverter Converter(Type source, Type target)
		{
			ConvertionHash ch = (ConvertionHash) convertions[ConvertionHash.GetHashCode(source, target)];
			return (ch != null)? ch.Converter: null;
		}

		internal static IPopulator Populator(Type control, Type instance)
		{			
			PopulationHash ph = (PopulationHash) populations[PopulationHash.GetHashCode(control, instance)];
			return (ph != null)? ph.Populator: null;
		}

		internal static IEnumerator Convertions
		{
			get
			{
				return convertions.Values.GetEnumerator();
			}
		}

		internal static IEnumerator Populations
		{
			get
			{
				return populations.Values.GetEnumerator();
			}
		}
	}
}
