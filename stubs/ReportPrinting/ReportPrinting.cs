// A small replacement for the ReportPrinting library, which NuGet does not serve. It holds only what
// popupReportC and its report use: a PrintDocument that prints a page header, a body and a page footer
// made by an IReportMaker.
namespace ReportPrinting
{
	using System;
	using System.Drawing;
	using System.Drawing.Printing;

	/// <summary>
	/// Makes the sections of a report when it begins to print.
	/// </summary>
	public interface IReportMaker
	{
		void MakeDocument(ReportDocument reportDocument);
	}

	/// <summary>
	/// A part of a report. Print prints as much of it as fits in bounds and returns true while more is left.
	/// </summary>
	public abstract class ReportSection
	{
		public abstract bool Print(Graphics g, RectangleF bounds);
	}

	public class ReportDocument : PrintDocument
	{
		public ReportSection PageHeader { get; set; }
		public ReportSection Body { get; set; }
		public ReportSection PageFooter { get; set; }
		public float PageHeaderMaxHeight { get; set; } = 1F;
		public float PageFooterMaxHeight { get; set; } = 1F;
		public GraphicsUnit DocumentUnit { get; set; } = GraphicsUnit.Inch;
		public IReportMaker ReportMaker { get; set; }
		public bool ResetAfterPrint { get; set; }

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			base.OnBeginPrint(e);
			if (ReportMaker != null)
				ReportMaker.MakeDocument(this);
		}

		/// <summary>
		/// Prints the header and the footer in their bands at the top and the bottom of the margins and the
		/// body between them, and asks for another page while the body has more. The page is measured in
		/// hundredths of an inch, the heights of the bands in DocumentUnit.
		/// </summary>
		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);
			float scale = DocumentUnit == GraphicsUnit.Inch ? 100F : DocumentUnit == GraphicsUnit.Millimeter ? 100F / 25.4F
				: DocumentUnit == GraphicsUnit.Point ? 100F / 72F : DocumentUnit == GraphicsUnit.Document ? 100F / 300F : 1F;
			RectangleF page = e.MarginBounds;
			float header = PageHeader == null ? 0 : Math.Min(PageHeaderMaxHeight * scale, page.Height);
			float footer = PageFooter == null ? 0 : Math.Min(PageFooterMaxHeight * scale, page.Height - header);
			if (PageHeader != null)
				PageHeader.Print(e.Graphics, new RectangleF(page.X, page.Y, page.Width, header));
			if (PageFooter != null)
				PageFooter.Print(e.Graphics, new RectangleF(page.X, page.Bottom - footer, page.Width, footer));
			e.HasMorePages = Body != null && Body.Print(e.Graphics, new RectangleF(page.X, page.Y + header, page.Width, page.Height - header - footer));
		}

		protected override void OnEndPrint(PrintEventArgs e)
		{
			base.OnEndPrint(e);
			if (ResetAfterPrint)
			{
				PageHeader = null;
				Body = null;
				PageFooter = null;
			}
		}
	}
}
