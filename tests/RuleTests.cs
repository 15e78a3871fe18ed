/*
 * Unit tests for the smaller parts. They cover ConvertRow's pivot of readings, SorterClass
 * ordering, how Variant assigns properties and indexed values, ObjReport's time filter, and
 * ReportInterface paging. Record files are written through JobTests.WriteRecord first, because
 * getExcelDs reads them from the data folder.
 */
namespace Pelbefen.TempAnalyse.Report.Tests
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using Pelbefen.TempAnalyse.BusinessEntity;
	using Pelbefen.TempAnalyse.BusinessEntity.BizModel;
	using Pelbefen.TempAnalyse.Report.Printing;
	using ReportPrinting;
	using Xunit;

	public class RuleTests
	{
		private static readonly DateTime Start = new DateTime(2026, 8, 3, 10, 0, 0);

		[Fact]
		public void ConvertRow_OneRowPerTimeInOrder_ProbeColumnsInOrderOfFirstReading()
		{
			// Readings are given out of time order, and 乙 comes before 甲, to check both orderings.
			JobTests.WriteRecord("布局",
				new[]
				{
					new object[] { Start.AddMinutes(10), "乙", 22.0, 1 },
					new object[] { Start, "乙", 20.0, 0 },
					new object[] { Start.AddMinutes(10), "甲", 12.0, 0 },
					new object[] { Start.AddMinutes(5), "乙", 21.0, 1 },
				},
				Start.AddMinutes(6), Start.AddMinutes(9));
			DataSet dataSet = new ConvertRow().getExcelDs("布局");

			// Tables[0] holds the break rows.
			Assert.Equal(Start.AddMinutes(6), dataSet.Tables[0].Rows.Cast<DataRow>().Single()["开始时间"]);
			DataTable detail = dataSet.Tables[1];
			// Probe columns follow the first appearance of each probe in the file.
			Assert.Equal(new[] { "时间", "乙", "甲", "状态" }, detail.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			Assert.Equal(new[] { typeof(DateTime), typeof(double), typeof(double), typeof(int) }, detail.Columns.Cast<DataColumn>().Select(c => c.DataType));
			// One row per distinct time, sorted ascending.
			Assert.Equal(new[] { Start, Start.AddMinutes(5), Start.AddMinutes(10) }, detail.Rows.Cast<DataRow>().Select(r => (DateTime)r[0]));
			// 甲 has no reading at Start, so its cell stays DBNull.
			Assert.Equal(DBNull.Value, detail.Rows[0]["甲"]);
			Assert.Equal(22.0, detail.Rows[2]["乙"]);
			// 同一时间里有 New 的读数，这一行就是 New
			Assert.Equal(new[] { 0, 1, 0 }, detail.Rows.Cast<DataRow>().Select(r => (int)r["状态"]));

			// With no readings, only the time and state columns remain and there are no rows.
			JobTests.WriteRecord("空", new object[0][]);
			detail = new ConvertRow().getExcelDs("空").Tables[1];
			Assert.Equal(new[] { "时间", "状态" }, detail.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			Assert.Empty(detail.Rows);
		}

		[Fact]
		public void SorterClass_OrdersByTimeThenTextAndFollowsSortOrder()
		{
			SorterClass sorter = new SorterClass();
			// Default DateTime.ToString output, which DateTime.TryParse reads back under the same
			// culture.
			ListViewItem nine = new ListViewItem(new DateTime(2026, 8, 1, 9, 0, 0).ToString());
			ListViewItem ten = new ListViewItem(new DateTime(2026, 8, 1, 10, 0, 0).ToString());
			sorter.SortOrder = SortOrder.Ascending;
			Assert.True(sorter.Compare(nine, ten) < 0);
			// Neither text is a time, so ordinal text order decides.
			Assert.True(sorter.Compare(new ListViewItem("b"), new ListViewItem("a")) > 0);
			sorter.SortOrder = SortOrder.Descending;
			Assert.True(sorter.Compare(nine, ten) > 0);
			sorter.SortOrder = SortOrder.None;
			// With None, even a later time compares equal.
			Assert.Equal(0, sorter.Compare(ten, nine));
		}

		[Fact]
		public void Variant_SetPropertyValue_WritesBlankAsNullAndConvertsStrings()
		{
			Label label = new Label();
			Variant variant = Variant.CreateInstance(label);
			label.Tag = "x";
			// The test expects both DBNull and an empty string to set the property to null.
			variant["Tag"] = DBNull.Value;
			Assert.Null(label.Tag);
			label.Tag = "x";
			variant["Tag"] = "";
			Assert.Null(label.Tag);
			// String values are expected to be converted to the property type: int here, an enum
			// member next.
			variant["TabIndex"] = "12";
			Assert.Equal(12, label.TabIndex);
			variant["Dock"] = "Fill";
			Assert.Equal(DockStyle.Fill, label.Dock);
			Sheet sheet = new Sheet();
			// The expected conversion reaches a nullable int property as well.
			Variant.CreateInstance(sheet)["Width"] = "12";
			Assert.Equal(12, sheet.Width);
		}

		/// <summary>
		/// The string passed to CreateComInstance in the next test matches this ProgId.
		/// </summary>
		[ProgId("popupReport.Tests.Sheet")]
		public class Sheet
		{
			private Hashtable cells = new Hashtable();
			public int? Width { get; set; }

			/// <summary>
			/// IndexerName exposes this indexer as Cells, the name the test uses.
			/// </summary>
			[IndexerName("Cells")]
			public object this[int row, int column]
			{
				// Row and column are folded into one key: (2, 3) becomes 203.
				get { return cells[row * 100 + column]; }
				set { cells[row * 100 + column] = value; }
			}
		}

		[Fact]
		public void Variant_SetPropertyValue_PutsTheIndexBeforeTheValueOnComObjects()
		{
			Variant sheet = Variant.CreateComInstance("popupReport.Tests.Sheet");
			// The value is written through the indexed Cells property and then read back.
			sheet["Cells", 2, 3] = "x";
			Assert.Equal("x", sheet["Cells", 2, 3]);
		}

		[Fact]
		public void ObjReport_PrintsTheReadingsFromMinTimeToMaxTime()
		{
			DateTime first = new DateTime(2026, 8, 1, 8, 5, 0);
			ObjReport report = new ObjReport();
			report.Record = JobTests.Record;
			// Both ends of the range are inclusive: rows at minute 5 and minute 40 are expected.
			report.MinTime = first;
			report.MaxTime = first.AddMinutes(35);
			report.PrintController = new PreviewPrintController();
			report.Print();
			DataTable printed = JobTests.Field<DataTable>(report.ReportMaker, "table");
			Assert.Equal(new[] { 5, 10, 15, 20, 25, 40 }, printed.Rows.Cast<DataRow>().Select(r => ((DateTime)r[0]).Minute));
		}

		[Fact]
		public void ReportInterface_GoesOnToASecondPageWhileRowsRemain()
		{
			DataTable table = new DataTable();
			table.Columns.Add("时间", typeof(DateTime));
			table.Columns.Add("1号测点", typeof(double));
			table.Columns.Add("状态", typeof(int));
			// 60 rows are more than fit on one page under the chart.
			for (int i = 0; i < 60; i++)
				table.Rows.Add(Start.AddMinutes(i), 20.0, 1);
			ReportDocument document = new ReportDocument();
			// A blank 544x200 bitmap takes the chart's place on the first page.
			document.ReportMaker = new ReportInterface(table, new Bitmap(544, 200), "分页", "3");
			PreviewPrintController preview = new PreviewPrintController();
			document.PrintController = preview;
			document.Print();
			// The body returns true after the first page and false after the second.
			Assert.Equal(2, preview.GetPreviewPageInfo().Length);
		}
	}
}
