/*
 * Lays out the temperature report for ReportDocument. MakeDocument installs a header section and a
 * body section. ReportDocument then calls the body's Print once per page and asks for a new page
 * while it returns true. All drawing goes through DrawText, and page units are hundredths of an
 * inch.
 */
namespace Pelbefen.TempAnalyse.Report.Printing
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using ReportPrinting;

	/// <summary>
	/// 温度报表：页眉为申请号和处理库，正文为曲线图和读数表（不含最后一列 状态），读数多时续打到后面的页
	/// </summary>
	public class ReportInterface : IReportMaker
	{
		private DataTable table;
		private Bitmap bitmap;
		private string record;
		private string roomNo;

		public ReportInterface(DataTable table, Bitmap bitmap, string record, string roomNo)
		{
			this.table = table;
			this.bitmap = bitmap;
			this.record = record;
			this.roomNo = roomNo;
		}

		public void MakeDocument(ReportDocument reportDocument)
		{
			// Header text: the record number, then the room number followed by 号处理库.
			reportDocument.PageHeader = new HeaderSection("申请号：" + record + "    " + roomNo + "号处理库");
			reportDocument.Body = new BodySection(table, bitmap);
		}

		/// <summary>
		/// 文字按路径绘制，在各种 GDI+ 上都按页面单位定位（Mono 打印到打印机时 DrawString 不按页面单位）。
		/// 报表的页面单位是百分之一英寸。
		/// </summary>
		private static void DrawText(Graphics g, string text, Font font, float x, float y)
		{
			using (GraphicsPath path = new GraphicsPath())
			{
				// Converts the font size from points to hundredths of an inch: 14pt times 100/72
				// gives about 19.4 units.
				path.AddString(text, font.FontFamily, (int)font.Style, font.SizeInPoints * 100 / 72, new PointF(x, y), StringFormat.GenericDefault);
				g.FillPath(Brushes.Black, path);
			}
		}

		private class HeaderSection : ReportSection
		{
			private string text;

			public HeaderSection(string text)
			{
				this.text = text;
			}

			public override bool Print(Graphics g, RectangleF bounds)
			{
				using (Font font = new Font("宋体", 14F))
					DrawText(g, text, font, bounds.Left, bounds.Top);
				// The header fits on one line, so it never asks for more pages.
				return false;
			}
		}

		/// <summary>
		/// 第一页先打曲线图，每页打表头，然后逐行打印读数直到页面放满
		/// </summary>
		private class BodySection : ReportSection
		{
			private DataTable table;
			private Bitmap bitmap;
			/// <summary>
			/// Kept between Print calls, so each page resumes at the first row not yet printed.
			/// </summary>
			private int rowIndex = 0;

			public BodySection(DataTable table, Bitmap bitmap)
			{
				this.table = table;
				this.bitmap = bitmap;
			}

			public override bool Print(Graphics g, RectangleF bounds)
			{
				float y = bounds.Top;
				if (bitmap != null)
				{
					// The image height is the smaller of half the body height and the height the
					// full width allows: a 544x200 image in bounds 650 wide gives 650*200/544,
					// about 239. The width is then derived from that height to keep the aspect
					// ratio.
					float height = Math.Min(bounds.Height / 2, bounds.Width * bitmap.Height / bitmap.Width);
					g.DrawImage(bitmap, bounds.Left, y, height * bitmap.Width / bitmap.Height, height);
					y += height;
					// Clearing the bitmap means only the first page prints the chart.
					bitmap = null;
				}
				using (Font font = new Font("宋体", 9F))
				{
					float lineHeight = font.GetHeight(g) * 1.2F;
					// Count-1 leaves out the last column, 状态; the other columns share the width
					// equally.
					float columnWidth = bounds.Width / (table.Columns.Count - 1);
					for (int i = 0; i < table.Columns.Count - 1; i++)
						DrawText(g, table.Columns[i].ColumnName, font, bounds.Left + i * columnWidth, y);
					y += lineHeight;
					// Rows stop once the next line would pass the bottom of the bounds; rowIndex
					// is left at the first unprinted row.
					for (; rowIndex < table.Rows.Count && y + lineHeight <= bounds.Bottom; rowIndex++)
					{
						for (int i = 0; i < table.Columns.Count - 1; i++)
							DrawText(g, table.Rows[rowIndex][i].ToString(), font, bounds.Left + i * columnWidth, y);
						y += lineHeight;
					}
				}
				// True while rows remain, which makes ReportDocument print another page.
				return rowIndex < table.Rows.Count;
			}
		}
	}
}
