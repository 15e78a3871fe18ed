/*
 * Opens the record window for the record number and room number passed as the first two arguments.
 */
namespace Pelbefen.TempAnalyse.Report
{
	using System;
	using System.Windows.Forms;

	public class Program
	{
		/// <summary>
		/// popupReport 申请号 处理库号
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.Run(new popupReportC(args[0], args[1]));
		}
	}
}
