/*
 * Builds the report when a print job starts. It reloads the record through ConvertRow and keeps
 * the detail rows whose time lies between MinTime and MaxTime, both ends included. It then hands
 * those rows, with Image, Record and RoomNo, to a ReportInterface.
 */
namespace Pelbefen.TempAnalyse.Report.Printing
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Printing;
	using ReportPrinting;
	using Pelbefen.TempAnalyse.BusinessEntity.BizModel;

	/// <summary>
	/// 打印报表的文档：打印开始时读出申请号的数据，只打印 MinTime 到 MaxTime 之间的读数
	/// </summary>
	public class ObjReport : ReportDocument
	{
		public string Record { get; set; }
		public string RoomNo { get; set; }
		public DateTime MinTime { get; set; }
		public DateTime MaxTime { get; set; }
		public Bitmap Image { get; set; }

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			DataTable detail = new ConvertRow().getExcelDs(Record).Tables[1];
			// Clone copies the columns without any rows, so ImportRow adds the kept rows under the
			// same schema.
			DataTable rows = detail.Clone();
			foreach (DataRow row in detail.Rows)
			{
				DateTime time = Convert.ToDateTime(row[0]);
				if (time >= MinTime && time <= MaxTime)
					rows.ImportRow(row);
			}
			ReportMaker = new ReportInterface(rows, Image, Record, RoomNo);
			// ReportMaker has to be set before this call, because the base OnBeginPrint calls its
			// MakeDocument.
			base.OnBeginPrint(e);
		}
	}
}
