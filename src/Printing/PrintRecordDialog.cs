/*
 * Edits an ObjReport's print range and printer. Document must be set before the dialog is shown,
 * because Load reads its times, clamps them into the picker's range, lists the installed printers
 * and selects the default. Only the print button copies the choices back.
 */
namespace Pelbefen.TempAnalyse.Report.Printing
{
	using System;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.Windows.Forms;

	/// <summary>
	/// 打印报表对话框：选择打印的时间范围和打印机，打印时写回 Document，取消时不作改动
	/// </summary>
	public class PrintRecordDialog : Form
	{
		private Label label1;
		private Label label2;
		private Label label3;
		private DateTimePicker dtp_start;
		private DateTimePicker dtp_end;
		private ComboBox cbo_printer;
		private Button btn_ok;
		private Button btn_cancel;

		public ObjReport Document { get; set; }

		public PrintRecordDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.dtp_start = new DateTimePicker();
			this.dtp_end = new DateTimePicker();
			this.cbo_printer = new ComboBox();
			this.btn_ok = new Button();
			this.btn_cancel = new Button();
			this.SuspendLayout();
			this.label1.Location = new Point(8, 12);
			this.label1.Size = new Size(72, 23);
			this.label1.Text = "开始时间：";
			this.label2.Location = new Point(8, 44);
			this.label2.Size = new Size(72, 23);
			this.label2.Text = "结束时间：";
			this.label3.Location = new Point(8, 76);
			this.label3.Size = new Size(72, 23);
			this.label3.Text = "打印机：";
			this.dtp_start.Format = DateTimePickerFormat.Custom;
			this.dtp_start.CustomFormat = "yyyy-MM-dd HH:mm:ss";
			this.dtp_start.Location = new Point(88, 8);
			this.dtp_start.Size = new Size(200, 21);
			this.dtp_end.Format = DateTimePickerFormat.Custom;
			this.dtp_end.CustomFormat = "yyyy-MM-dd HH:mm:ss";
			this.dtp_end.Location = new Point(88, 40);
			this.dtp_end.Size = new Size(200, 21);
			this.cbo_printer.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbo_printer.Location = new Point(88, 72);
			this.cbo_printer.Size = new Size(200, 21);
			this.btn_ok.DialogResult = DialogResult.OK;
			this.btn_ok.Location = new Point(120, 112);
			this.btn_ok.Text = "打印";
			this.btn_ok.Click += new EventHandler(this.btn_ok_Click);
			this.btn_cancel.DialogResult = DialogResult.Cancel;
			this.btn_cancel.Location = new Point(208, 112);
			this.btn_cancel.Text = "取消";
			this.AcceptButton = this.btn_ok;
			this.CancelButton = this.btn_cancel;
			this.ClientSize = new Size(296, 144);
			this.Controls.AddRange(new Control[] { this.label1, this.label2, this.label3, this.dtp_start, this.dtp_end, this.cbo_printer, this.btn_ok, this.btn_cancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "打印报表";
			this.Load += new EventHandler(this.PrintRecordDialog_Load);
			this.ResumeLayout(false);
		}

		private void PrintRecordDialog_Load(object sender, EventArgs e)
		{
			// 没有读数时传入的是 DateTime.MinValue 和 MaxValue，超出了 DateTimePicker 的范围
			this.dtp_start.Value = Clamp(Document.MinTime);
			this.dtp_end.Value = Clamp(Document.MaxTime);
			foreach (string printer in PrinterSettings.InstalledPrinters)
				this.cbo_printer.Items.Add(printer);
			// A new PrinterSettings reports the default printer, so that printer is preselected.
			this.cbo_printer.SelectedItem = new PrinterSettings().PrinterName;
		}

		private static DateTime Clamp(DateTime time)
		{
			if (time < DateTimePicker.MinimumDateTime)
				return DateTimePicker.MinimumDateTime;
			// Times inside the picker's range pass through unchanged.
			return time > DateTimePicker.MaximumDateTime ? DateTimePicker.MaximumDateTime : time;
		}

		/// <summary>
		/// btn_ok has DialogResult.OK, so the dialog closes after this handler has written the
		/// choices to Document.
		/// </summary>
		private void btn_ok_Click(object sender, EventArgs e)
		{
			Document.MinTime = this.dtp_start.Value;
			Document.MaxTime = this.dtp_end.Value;
			Document.PrinterSettings.PrinterName = (string)this.cbo_printer.SelectedItem;
		}
	}
}
