namespace Pelbefen.TempAnalyse.BusinessEntity
{
	using System;

	public class Config
	{
		/// <summary>
		/// 程序所在目录，不带结尾的分隔符，调用处再接上 "\\data\\…" 或 "\\rule\\…"
		/// </summary>
		public static string CurrentDirectory
		{
			get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'); }
		}
	}
}
