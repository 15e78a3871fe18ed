// 窗体、Console 和打印机是共用的，测试依次运行
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Pelbefen.TempAnalyse.Report.Tests
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Threading;
	using System.Windows.Forms;
	using NPlot;
	using Pelbefen.TempAnalyse.BusinessEntity;
	using Pelbefen.TempAnalyse.Report.Printing;
	using Xunit;

	/// <summary>
	/// Drives popupReportC through its private fields and buttons, reached by reflection, and
	/// checks the window, the Excel export and printing.
	/// </summary>
	public class JobTests
	{
		/// <summary>
		/// The tests expect this record's file to give 12 reading times, two probes (1号测点 and 2号测点)
		/// and a break.
		/// </summary>
		public const string Record = "2026080101";

		/// <summary>
		/// Walks up the base types, because GetField with NonPublic finds only private fields
		/// declared on the type itself; throws MissingFieldException if no type has the field.
		/// </summary>
		internal static T Field<T>(object obj, string name)
		{
			for (Type type = obj.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
				if (field != null)
					return (T)field.GetValue(obj);
			}
			throw new MissingFieldException(name);
		}

		/// <summary>
		/// 写一个记录文件，格式与 DataSet.WriteXml 写出的相同；readings 为 (时间, 测点, 温度, 状态)
		/// </summary>
		internal static void WriteRecord(string record, object[][] readings, params DateTime[] breakTimes)
		{
			// Same table names, columns and types that ConvertRow declares, so the file reads back
			// with typed values.
			DataSet dataSet = new DataSet("记录");
			DataTable table = dataSet.Tables.Add("温度");
			table.Columns.Add("时间", typeof(DateTime));
			table.Columns.Add("测点", typeof(string));
			table.Columns.Add("温度", typeof(double));
			table.Columns.Add("状态", typeof(int));
			foreach (object[] reading in readings)
				table.Rows.Add(reading);
			DataTable breaks = dataSet.Tables.Add("中断");
			breaks.Columns.Add("开始时间", typeof(DateTime));
			breaks.Columns.Add("结束时间", typeof(DateTime));
			// breakTimes are taken in pairs: start, end for each break row.
			for (int i = 0; i < breakTimes.Length; i += 2)
				breaks.Rows.Add(breakTimes[i], breakTimes[i + 1]);
			// Writes into the data folder where getExcelDs looks, replacing any earlier file with
			// the same name.
			dataSet.WriteXml(Path.Combine(Config.CurrentDirectory, "data", record + ".xml"));
		}

		private static popupReportC Open(string record)
		{
			// Room "3" is expected to show as 3号处理库.
			popupReportC form = new popupReportC(record, "3");
			form.Show();
			return form;
		}

		private static LinePlot[] Plots(popupReportC form)
		{
			// Reads the plot surface's drawables list and keeps only its LinePlots.
			return Field<ArrayList>(Field<NPlot.Windows.PlotSurface2D>(form, "plotSurface2D1"), "drawables").OfType<LinePlot>().ToArray();
		}

		[Fact]
		public void OpenRecord_ShowsReadingsInTimeOrderAndOneLinePerProbe()
		{
			using (popupReportC form = Open(Record))
			{
				Assert.Equal(Record, Field<Label>(form, "label2").Text);
				Assert.Equal("3号处理库", Field<Label>(form, "lxl_roomno").Text);
				ListView list = Field<ListView>(form, "listView1");
				Assert.Equal(new[] { "时间", "1号测点", "2号测点" }, list.Columns.Cast<ColumnHeader>().Select(c => c.Text));
				DateTime[] times = list.Items.Cast<ListViewItem>().Select(i => DateTime.Parse(i.Text)).ToArray();
				Assert.Equal(12, times.Length);
				Assert.Equal(times.OrderBy(t => t), times);

				LinePlot[] plots = Plots(form);
				// The legend lists one entry per probe and one for the break section.
				Assert.Equal(new[] { "1号测点", "2号测点", "中断检测段" }, plots.Where(p => p.ShowInLegend).Select(p => p.Label));
				// 每个测点在中断处一条红色虚线
				Assert.Equal(2, plots.Count(p => p.Color.ToArgb() == Color.Red.ToArgb() && !p.ShowInLegend));
				NPlot.Windows.PlotSurface2D surface = Field<NPlot.Windows.PlotSurface2D>(form, "plotSurface2D1");
				// The y axis is expected to run 5 beyond the lowest and highest readings, 17.5 and
				// 24.5.
				Assert.Equal(17.5 - 5, surface.YAxis1.WorldMin, 6);
				Assert.Equal(24.5 + 5, surface.YAxis1.WorldMax, 6);
				// The x axis starts at the first reading's ticks.
				Assert.Equal(times[0].Ticks, surface.XAxis1.WorldMin, 0);
			}
		}

		[Fact]
		public void OpenRecord_WithoutInterruptionOrReadings()
		{
			DateTime start = new DateTime(2026, 8, 2, 9, 0, 0);
			// No break times are passed, so no 中断检测段 legend entry is expected.
			WriteRecord("无中断", new[] { new object[] { start, "1号测点", 20.0, 0 }, new object[] { start.AddMinutes(5), "1号测点", 21.0, 1 } });
			using (popupReportC form = Open("无中断"))
			{
				Assert.Equal(new[] { "1号测点" }, Plots(form).Where(p => p.ShowInLegend).Select(p => p.Label));
				Assert.Equal(2, Field<ListView>(form, "listView1").Items.Count);
			}

			// A break with no readings; the y axis is expected to fall back to 0 to 100.
			WriteRecord("无读数", new object[0][], start, start.AddMinutes(5));
			using (popupReportC form = Open("无读数"))
			{
				Assert.Empty(Field<ListView>(form, "listView1").Items);
				NPlot.Windows.PlotSurface2D surface = Field<NPlot.Windows.PlotSurface2D>(form, "plotSurface2D1");
				Assert.Equal(0, surface.YAxis1.WorldMin);
				Assert.Equal(100, surface.YAxis1.WorldMax);
			}
		}

		[Fact]
		public void Close_ClosesTheWindow()
		{
			popupReportC form = Open(Record);
			// No using block here: the click is expected to close and dispose the form itself.
			Field<Button>(form, "button2").PerformClick();
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void ExportExcel_WritesHeaderTitlesAndReadings()
		{
			string tempFile = Path.Combine(Config.CurrentDirectory, "rule", "temp.xls");
			TextWriter console = Console.Out;
			try
			{
				using (popupReportC form = Open(Record))
				{
					for (int i = 0; i < 2; i++)
					{
						StringWriter output = new StringWriter();
						Console.SetOut(output);
						// The export runs on the thread held in the form's thread field; Join
						// waits until its output is complete.
						Field<Button>(form, "button1").PerformClick();
						Field<Thread>(form, "thread").Join();
						// 导出结束后在界面线程上恢复按钮
						Application.DoEvents();
						string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
						// One line naming the opened workbook, three header lines, then 12 reading
						// rows.
						Assert.Equal(1 + 3 + 12, lines.Length);
						Assert.Equal("单号  " + Record, lines[1]);
						Assert.StartsWith("生成时间 ", lines[2]);
						Assert.Equal("时间\t1号测点\t2号测点", lines[3]);
						// The first reading row ends with the two probe values.
						Assert.EndsWith("\t18.2\t17.5", lines[4]);
						// 再次导出时覆盖只读的 temp.xls
						File.SetAttributes(tempFile, FileAttributes.ReadOnly);
					}
				}
			}
			finally
			{
				// Restores standard output even when an assertion fails.
				Console.SetOut(console);
			}
		}

		/// <summary>
		/// 按打印报表，对话框出现后按下 text 按钮；返回报表打印出的预览页
		/// </summary>
		private static PreviewPrintController PrintReport(popupReportC form, string text)
		{
			// The preview controller renders pages in memory, so the pages can be counted without
			// a printer.
			PreviewPrintController preview = new PreviewPrintController();
			Field<ObjReport>(form, "objReport").PrintController = preview;
			// The timer is started before the click and ticks on the UI thread, so it can find the
			// dialog once it is open and press its button.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				Form dialog = Application.OpenForms.OfType<PrintRecordDialog>().FirstOrDefault();
				if (dialog != null)
				{
					// Disposing the timer stops it, so the button is pressed only once.
					timer.Dispose();
					dialog.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
				}
			};
			timer.Start();
			Field<Button>(form, "btn_printReport").PerformClick();
			return preview;
		}

		[Fact]
		public void PrintReport_PrintsTheRecordOnOkAndNothingOnCancel()
		{
			using (popupReportC form = Open(Record))
			{
				// Printing the whole record is expected to fit on one page.
				Assert.Single(PrintReport(form, "打印").GetPreviewPageInfo());
				ObjReport report = Field<ObjReport>(form, "objReport");
				// The dialog's initial range covers every reading, so all 12 rows reach the
				// report.
				Assert.Equal(12, Field<DataTable>(report.ReportMaker, "table").Rows.Count);
				Assert.NotNull(Field<Bitmap>(report.ReportMaker, "bitmap"));
			}

			// 没有读数时对话框也能打开；取消时不打印
			WriteRecord("无读数", new object[0][]);
			using (popupReportC form = Open("无读数"))
			{
				// Cancel leaves the job unstarted, so no page is produced.
				Assert.Empty(PrintReport(form, "取消").GetPreviewPageInfo());
			}
		}
	}
}
