/*
 * Registers custom converters and a custom populator from an XML configuration element, then
 * checks that copying between objects and filling a form use them. A decimal copied into a string
 * member gets an "EUR " prefix. The parser strips that prefix on the way back. A TextBox receives
 * the decimal with two decimal places.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Xunit;

using BackupAgent.Reflection.Configuration;
using BackupAgent.Reflection.Convertion;

namespace BackupAgent.Reflection.Tests
{
	public class PriceConverter : IConverter
	{
		public object Convert(object value, Type target, object @default)
		{
			return "EUR " + value;
		}
	}

	public class PriceParser : IConverter
	{
		public object Convert(object value, Type target, object @default)
		{
			// Substring(4) drops the four characters "EUR " that PriceConverter writes. Invariant
			// culture keeps the dot as the separator, so "EUR 7.25" gives 7.25m.
			return decimal.Parse(value.ToString().Substring(4), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public class PricePopulator : IPopulator
	{
		public void Populate(Control control, object value)
		{
			control.Text = ((decimal)value).ToString("0.00");
		}

		public object Retreave(Control control, Type type)
		{
			return decimal.Parse(control.Text);
		}
	}

	public class PriceSource
	{
		public decimal Price = 2.5m;
	}

	public class PriceText
	{
		public string Price;
	}

	public class ConvertionConfigurationTests
	{
		[Fact]
		public void ConfiguredConverterAndPopulatorAreUsed()
		{
			XmlDocument document = new XmlDocument();
			// Placeholder {3} fills the second convertion, so the format arguments are not in
			// element order.
			document.LoadXml(string.Format(
				"<convertions><convertion source='System.Decimal' target='System.String' converter='{0}'/>" +
				"<convertion source='System.String' target='System.Decimal' converter='{3}'/>" +
				"<population control='{1}' instance='System.Decimal' populator='{2}'/></convertions>",
				typeof(PriceConverter).AssemblyQualifiedName, typeof(TextBox).AssemblyQualifiedName, typeof(PricePopulator).AssemblyQualifiedName,
				typeof(PriceParser).AssemblyQualifiedName));
			// The instance is discarded, so the test relies on the constructor alone to register
			// the mappings.
			new ConvertionConfiguration(document.DocumentElement);

			PriceText text = new PriceText();
			Reflector.BinToBin(new PriceSource(), text);
			Assert.Equal("EUR 2.5", text.Price);

			PriceSource back = new PriceSource();
			text.Price = "EUR 7.25";
			Reflector.BinToBin(text, back);
			Assert.Equal(7.25m, back.Price);

			using (Form form = new Form())
			{
				TextBox price = new TextBox();
				price.Name = "Price";
				form.Controls.Add(price);
				Reflector.BinToControl(new PriceSource(), form);
				// PricePopulator formats 2.5m with "0.00", giving "2.50" instead of the plain
				// "2.5".
				Assert.Equal("2.50", price.Text);
			}
		}
	}
}
