/*
 * Drives Reflector and PopulationManager with small test classes. One group copies members between
 * objects with type conversion and skips members marked unreflectable. One checks that a target
 * value is kept when conversion fails. Others fill Windows Forms controls from an object and read
 * them back, including members that carry their own converter or populator and a culture that uses
 * a decimal comma.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Xunit;

using BackupAgent.Reflection.Convertion;

// Windows Forms under Mono is not safe to drive from several threads at once
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackupAgent.Reflection.Tests
{
	/// <summary>
	/// Its string members must be converted to Target's int and enum. Kept is excluded on both
	/// sides, so each object keeps its own value.
	/// </summary>
	public class Source
	{
		public string Count = "42";
		public string Shade = "Dark";

		[MemberReflectable(false)]
		public string Kept = "source";
	}

	public class Target
	{
		public int Count = 5;
		/// <summary>
		/// This field starts at Shade.Light, the enum's first member, which the failed-conversion
		/// test expects to survive.
		/// </summary>
		public Shade Shade;

		[MemberReflectable(false)]
		public string Kept = "target";
	}

	/// <summary>
	/// The indexer has a parameter. The copy using Properties | Public must still succeed and copy
	/// Name with the indexer present.
	/// </summary>
	public class Indexed
	{
		private int[] values = new int[2];

		public string Name { get; set; }

		public int this[int index]
		{
			get { return this.values[index]; }
			set { this.values[index] = value; }
		}
	}

	public class Bound
	{
		public string Name;
		public bool Enabled;
		public int Count;
		public int Level;
		public string Colour;
		public int Size;
		public double Ratio;
	}

	public class Upper : IConverter
	{
		public object Convert(object value, Type target, object @default)
		{
			return value.ToString().ToUpper();
		}
	}

	public class Bracket : IPopulator
	{
		public void Populate(Control control, object value)
		{
			control.Text = "[" + value + "]";
		}

		/// <summary>
		/// Trims the brackets that Populate adds, so a populated value reads back unchanged.
		/// </summary>
		public object Retreave(Control control, Type type)
		{
			return control.Text.Trim('[', ']');
		}
	}

	/// <summary>
	/// Name has only a converter and Code only a populator. The test expects each to apply to its
	/// own path: the converter when copying between objects and the populator when filling
	/// controls.
	/// </summary>
	public class OneSided
	{
		[MemberReflectable(true, ConverterType = typeof(Upper))]
		public string Name = "ann";

		[MemberReflectable(true, PopulatorType = typeof(Bracket))]
		public string Code = "c1";
	}

	public class ReflectorTests
	{
		[Fact]
		public void MembersWithOnlyAConverterOrOnlyAPopulatorUseTheirOwn()
		{
			OneSided target = new OneSided();
			target.Name = null;
			target.Code = null;
			Reflector.BinToBin(new OneSided(), target);
			Assert.Equal("ANN", target.Name);
			Assert.Equal("c1", target.Code);

			using (Form form = new Form())
			{
				TextBox name = new TextBox();
				name.Name = "Name";
				TextBox code = new TextBox();
				code.Name = "Code";
				form.Controls.AddRange(new Control[] { name, code });
				Reflector.BinToControl(new OneSided(), form);
				// The converter is not used when filling controls, so the text stays lower case.
				Assert.Equal("ann", name.Text);
				Assert.Equal("[c1]", code.Text);
			}
		}

		[Fact]
		public void BinToBinConvertsMembersAndLeavesUnreflectableOnesAlone()
		{
			Target target = new Target();
			Reflector.BinToBin(new Source(), target);

			Assert.Equal(42, target.Count);
			Assert.Equal("target", target.Kept);

			Indexed indexed = new Indexed();
			indexed.Name = "ann";
			Indexed copy = new Indexed();
			Reflector.BinToBin(indexed, copy, ReflectingMembers.Properties | ReflectingMembers.Public);
			Assert.Equal("ann", copy.Name);
		}

		[Fact]
		public void BinToBinKeepsTheTargetValueWhenTheValueDoesNotConvert()
		{
			Source source = new Source();
			source.Count = "many";
			source.Shade = "Purple";
			Target target = new Target();
			Reflector.BinToBin(source, target);

			// "many" does not parse as an int and "Purple" is not a Shade name, so both target
			// members keep their previous values.
			Assert.Equal(5, target.Count);
			Assert.Equal(Shade.Light, target.Shade);

			// This value is beyond Int32.MaxValue, and the overflow must also leave 5 in place.
			source.Count = "99999999999";
			Reflector.BinToBin(source, target);
			Assert.Equal(5, target.Count);
		}

		[Fact]
		public void FormControlsAreFilledFromAndReadBackIntoAnObject()
		{
			using (Form form = new Form())
			{
				TextBox name = new TextBox();
				name.Name = "Name";
				CheckBox enabled = new CheckBox();
				enabled.Name = "Enabled";
				NumericUpDown count = new NumericUpDown();
				count.Name = "Count";
				count.Maximum = 100;
				DomainUpDown level = new DomainUpDown();
				level.Name = "Level";
				level.Items.AddRange(new object[] { "low", "mid", "high" });
				ComboBox colour = new ComboBox();
				colour.Name = "Colour";
				colour.Items.AddRange(new object[] { "red", "green", "blue" });
				ListBox size = new ListBox();
				size.Name = "Size";
				size.Items.AddRange(new object[] { "S", "M", "L" });
				Panel panel = new Panel();
				// Colour sits inside a Panel, so the control must be found among nested controls.
				panel.Controls.Add(colour);
				form.Controls.AddRange(new Control[] { name, enabled, count, level, size, panel });

				Bound bound = new Bound();
				bound.Name = "Ann";
				bound.Enabled = true;
				// 250 is above the control's Maximum of 100, and the test expects the value to be
				// clamped to 100.
				bound.Count = 250;
				// An int on a DomainUpDown acts as an index, so 2 selects "high". On the ListBox,
				// Size 1 likewise selects "M". The string "green" on the ComboBox instead matches
				// an item, giving index 1.
				bound.Level = 2;
				bound.Colour = "green";
				bound.Size = 1;
				Reflector.BinToControl(bound, form);

				Assert.Equal("Ann", name.Text);
				Assert.True(enabled.Checked);
				Assert.Equal(100, count.Value);
				Assert.Equal("high", level.Text);
				Assert.Equal(1, colour.SelectedIndex);
				Assert.Equal("M", size.SelectedItem);

				name.Text = "Bob";
				enabled.Checked = false;
				count.Value = 7;
				level.SelectedIndex = 0;
				colour.SelectedIndex = 2;
				size.SelectedIndex = 0;
				Bound read = new Bound();
				Reflector.ControlToBin(form, read);

				Assert.Equal("Bob", read.Name);
				Assert.False(read.Enabled);
				Assert.Equal(7, read.Count);
				Assert.Equal(0, read.Level);
				Assert.Equal("blue", read.Colour);
				Assert.Equal(0, read.Size);

				enabled.Checked = true;
				// Populating a CheckBox with null is expected to uncheck it.
				PopulationManager.Populate(enabled, null);
				Assert.False(enabled.Checked);
			}
		}

		[Fact]
		public void TextBoxNumbersReadBackInACultureWithADecimalComma()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// Under de-DE the text must round-trip with a comma separator and still give 2.5. The
			// finally block restores the thread culture for later tests.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				using (Form form = new Form())
				{
					TextBox ratio = new TextBox();
					ratio.Name = "Ratio";
					form.Controls.Add(ratio);
					Bound bound = new Bound();
					bound.Ratio = 2.5;
					Reflector.BinToControl(bound, form);

					Bound read = new Bound();
					Reflector.ControlToBin(form, read);
					Assert.Equal(2.5, read.Ratio);
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}
}
