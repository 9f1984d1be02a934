/*
 * Round-trips objects through XmlSerializer, to files and to in-memory documents. It covers
 * attribute, CDATA and comment storage, nested and created objects, arrays and lists, and excluded
 * and secured members. It also covers culture-independent numbers, a class that gives only a file
 * name, and two classes sharing one file under different paths. Rewriting a document must replace
 * the earlier content. Each test gets a unique temporary folder, which Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Xunit;

using BackupAgent.Reflection.Serialization;
using BackupAgent.Reflection.Serialization.Specific;

namespace BackupAgent.Reflection.Tests
{
	/// <summary>
	/// Light is first, so it is the default value of any Shade field.
	/// </summary>
	public enum Shade
	{
		Light,
		Dark
	}

	public class Inner
	{
		public string Label;
		public int Size;
	}

	/// <summary>
	/// "Root/Data" nests the object's element two levels deep. The tests pass an explicit file or
	/// document, so "unused.xml" is never opened.
	/// </summary>
	[ClassStorage(ReflectingMembers.Default)]
	[XmlClassStorage("unused.xml", "Root/Data")]
	public class Everything
	{
		public string Text;
		public int Number;
		public double Ratio;
		public float Scale;
		public DateTime When;
		public Shade Shade;

		/// <summary>
		/// Stored as an attribute of the Data element rather than a child element, as the test
		/// checks with GetAttribute.
		/// </summary>
		[XmlMemberStorage(XmlStorageMode.Attribute)]
		public string Code;

		/// <summary>
		/// CDATA lets "a &lt; b &amp;&amp; c" be kept without entity escaping. The test checks that
		/// the first child is an XmlCDataSection.
		/// </summary>
		[XmlMemberStorage(XmlStorageMode.CData)]
		public string Script;

		[XmlMemberStorage(XmlStorageMode.Comment)]
		public string Note;

		/// <summary>
		/// CanCreate lets ReadObject build Inner when the target's field is null, so
		/// read.Inner.Label can be checked.
		/// </summary>
		[MemberStorage(CanCreate = true)]
		public Inner Inner;

		public string[] Names;
		public Inner[] Items;

		/// <summary>
		/// Each list entry is written as an "Item" element under Tags, as the count of Tags/Item
		/// shows.
		/// </summary>
		[ElementStorage("Item", "System.String")]
		public List<string> Tags = new List<string>();

		[MemberStorage(false)]
		public string Transient;

		/// <summary>
		/// The stored text must not contain the plain password, yet ReadObject gives it back.
		/// </summary>
		[MemberStorage(SecurityKey = "key")]
		public string Password;

		/// <summary>
		/// No assertion reads this member, so only its presence during writing and reading is
		/// exercised.
		/// </summary>
		public ReadOnlyCollection<string> Fixed = new ReadOnlyCollection<string>(new string[] { "f" });
	}

	/// <summary>
	/// With no path given, the root element takes the class name "One".
	/// </summary>
	[XmlClassStorage("one.xml")]
	public class One
	{
		public string A = "x";
	}

	/// <summary>
	/// These flags select public properties, so Host is stored through its property and not through
	/// the private host field.
	/// </summary>
	[ClassStorage(ReflectingMembers.Properties | ReflectingMembers.Public)]
	public class Endpoint
	{
		private string host;

		public string Host
		{
			get { return host; }
			set { host = value; }
		}
	}

	[ClassStorage(ReflectingMembers.Properties | ReflectingMembers.Public)]
	public class Measure
	{
		public double Ratio { get; set; }
		public DateTime When { get; set; }
		public double[] Ratios { get; set; }
	}

	/// <summary>
	/// Outer and Schedule share agent.xml under different paths below Settings. Writing one must
	/// leave the other's element in place.
	/// </summary>
	[XmlClassStorage("agent.xml", "Settings/Outer")]
	public class Outer
	{
		public string Name;

		[MemberStorage(CanCreate = true)]
		public Endpoint Endpoint;
	}

	[XmlClassStorage("agent.xml", "Settings/Schedule")]
	public class Schedule
	{
		public int Hour;
	}

	public class XmlSerializerTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(this.folder))
				Directory.Delete(this.folder, true);
		}

		private static Everything Filled()
		{
			Everything e = new Everything();
			e.Text = "hello";
			e.Number = 42;
			e.Ratio = 2.25;
			e.Scale = 1.5f;
			e.When = new DateTime(2026, 12, 10, 19, 4, 42);
			e.Shade = Shade.Dark;
			e.Code = "C1";
			e.Script = "a < b && c";
			e.Note = "remember";
			e.Inner = new Inner();
			e.Inner.Label = "in";
			e.Inner.Size = 7;
			e.Names = new string[] { "ann", "bob", "cy" };
			e.Items = new Inner[] { new Inner(), new Inner() };
			e.Items[0].Label = "first";
			e.Items[1].Size = 2;
			e.Tags.Add("t1");
			e.Tags.Add("t2");
			e.Transient = "not stored";
			e.Password = "secret";
			return e;
		}

		[Fact]
		public void WrittenFileReadsBackEveryKindOfMember()
		{
			// The "sub" folder does not exist yet, so WriteObject must create it.
			string file = Path.Combine(this.folder, "sub", "everything.xml");
			XmlSerializer.WriteObject(Filled(), file);

			Everything read = new Everything();
			XmlSerializer.ReadObject(read, file);

			Assert.Equal("hello", read.Text);
			Assert.Equal(42, read.Number);
			Assert.Equal(2.25, read.Ratio);
			Assert.Equal(1.5f, read.Scale);
			Assert.Equal(new DateTime(2026, 12, 10, 19, 4, 42), read.When);
			Assert.Equal(Shade.Dark, read.Shade);
			Assert.Equal("C1", read.Code);
			Assert.Equal("a < b && c", read.Script);
			Assert.Equal("remember", read.Note);
			Assert.Equal("in", read.Inner.Label);
			Assert.Equal(7, read.Inner.Size);
			Assert.Equal(new string[] { "ann", "bob", "cy" }, read.Names);
			Assert.Equal(2, read.Items.Length);
			Assert.Equal("first", read.Items[0].Label);
			Assert.Equal(2, read.Items[1].Size);
			Assert.Equal(new List<string> { "t1", "t2" }, read.Tags);
			Assert.Null(read.Transient);
			Assert.Equal("secret", read.Password);

			XmlDocument document = new XmlDocument();
			document.Load(file);
			XmlElement data = (XmlElement)document.SelectSingleNode("Root/Data");
			Assert.Equal("C1", data.GetAttribute("Code"));
			Assert.IsType<XmlCDataSection>(data.SelectSingleNode("Script").FirstChild);
			Assert.IsType<XmlComment>(data.SelectSingleNode("Note").FirstChild);
			// Array items are written as elements named after the member itself, giving
			// Names/Names three times.
			Assert.Equal(3, data.SelectNodes("Names/Names").Count);
			Assert.Equal(2, data.SelectNodes("Tags/Item").Count);
			Assert.Null(data.SelectSingleNode("Transient"));
			Assert.DoesNotContain("secret", data.SelectSingleNode("Password").InnerText);
		}

		[Fact]
		public void RewritingADocumentDropsRemovedItemsAndNullMembers()
		{
			XmlDocument document = new XmlDocument();
			Everything e = Filled();
			// The second write into the same document must replace the earlier data. The Names
			// array goes from three items to one, and the now-null Inner must not be read back.
			XmlSerializer.WriteObject(e, document);

			e.Names = new string[] { "zed" };
			e.Inner = null;
			XmlSerializer.WriteObject(e, document);

			Everything read = new Everything();
			XmlSerializer.ReadObject(read, document);
			Assert.Equal(new string[] { "zed" }, read.Names);
			Assert.Null(read.Inner);
		}

		[Fact]
		public void DoublesReadBackInACultureWithADecimalComma()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// de-DE uses a comma as the decimal separator. Doubles, dates and double arrays must
			// still read back unchanged, and the finally block restores the thread culture.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				XmlDocument document = new XmlDocument();
				XmlSerializer.WriteObject(Filled(), document);

				Everything read = new Everything();
				XmlSerializer.ReadObject(read, document);
				Assert.Equal(2.25, read.Ratio);

				Measure measure = new Measure();
				measure.Ratio = 2.25;
				measure.When = new DateTime(2026, 12, 10, 19, 4, 42);
				measure.Ratios = new double[] { 1.5 };
				document = new XmlDocument();
				XmlSerializer.WriteObject(measure, document);
				Measure readMeasure = new Measure();
				XmlSerializer.ReadObject(readMeasure, document);
				Assert.Equal(2.25, readMeasure.Ratio);
				Assert.Equal(measure.When, readMeasure.When);
				Assert.Equal(new double[] { 1.5 }, readMeasure.Ratios);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ClassWithOnlyAFileNameIsStoredUnderItsClassName()
		{
			// The file name is taken before writing so the finally block can delete it even when
			// an assertion fails.
			string file = XmlClassStorageAttribute.GetObjectStorageFileName(new One());
			try
			{
				XmlSerializer.WriteObject(new One());

				XmlDocument document = new XmlDocument();
				document.Load(file);
				Assert.Equal("One", document.DocumentElement.Name);

				One read = new One();
				// Clearing A first shows that "x" comes from the file and not from the field
				// initializer.
				read.A = null;
				XmlSerializer.ReadObject(read);
				Assert.Equal("x", read.A);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void NestedObjectIsReadWithItsOwnClassFlags()
		{
			Outer outer = new Outer();
			outer.Endpoint = new Endpoint();
			outer.Endpoint.Host = "h1";
			XmlDocument document = new XmlDocument();
			XmlSerializer.WriteObject(outer, document);

			Outer read = new Outer();
			XmlSerializer.ReadObject(read, document);
			Assert.Equal("h1", read.Endpoint.Host);
		}

		[Fact]
		public void ObjectsSharingAFileKeepEachOther()
		{
			string file = Path.Combine(this.folder, "agent.xml");
			Schedule schedule = new Schedule();
			schedule.Hour = 3;
			XmlSerializer.WriteObject(schedule, file);
			Outer outer = new Outer();
			outer.Name = "n";
			outer.Endpoint = new Endpoint();
			XmlSerializer.WriteObject(outer, file);
			// Rewriting Outer with a null Endpoint must drop that element while Schedule's Hour
			// stays readable.
			outer.Endpoint = null;
			XmlSerializer.WriteObject(outer, file);

			Schedule readSchedule = new Schedule();
			XmlSerializer.ReadObject(readSchedule, file);
			Outer readOuter = new Outer();
			XmlSerializer.ReadObject(readOuter, file);
			Assert.Equal(3, readSchedule.Hour);
			Assert.Equal("n", readOuter.Name);
			Assert.Null(readOuter.Endpoint);
		}
	}
}
