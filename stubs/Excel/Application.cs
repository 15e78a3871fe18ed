// A plain stand-in for Excel's Application object: Excel can't be had here and Mono has no COM. It holds
// only what 导出EXCEL reaches through Variant, and when it is made visible it writes what was filled in to
// standard output: a line naming the opened workbook, then each sheet row, its cells separated by tabs.
namespace Excel
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[ProgId("Excel.Application")]
	public class Application
	{
		private Dictionary<int, Dictionary<int, Cell>> rows = new Dictionary<int, Dictionary<int, Cell>>();
		private bool visible;

		public Workbooks Workbooks { get; } = new Workbooks();
		public string Caption { get; set; } = "Excel";
		public bool UserControl { get; set; }

		[IndexerName("Cells")]
		public Cell this[int row, int column]
		{
			get
			{
				if (!rows.ContainsKey(row))
					rows[row] = new Dictionary<int, Cell>();
				if (!rows[row].ContainsKey(column))
					rows[row][column] = new Cell();
				return rows[row][column];
			}
		}

		public bool Visible
		{
			get { return visible; }
			set
			{
				visible = value;
				if (!visible)
					return;
				Console.WriteLine("打开的工作簿：" + Workbooks.Opened);
				int lastRow = rows.Count == 0 ? 0 : rows.Keys.Max();
				for (int row = 1; row <= lastRow; row++)
				{
					Dictionary<int, Cell> cells;
					rows.TryGetValue(row, out cells);
					string[] values = new string[cells == null ? 0 : cells.Keys.Max()];
					for (int column = 1; column <= values.Length; column++)
						values[column - 1] = cells.ContainsKey(column) ? Convert.ToString(cells[column].Value) : "";
					Console.WriteLine(string.Join("\t", values));
				}
			}
		}
	}

	public class Workbooks
	{
		internal string Opened;

		public Workbook Open(string fileName)
		{
			Opened = fileName;
			return new Workbook();
		}
	}

	public class Workbook
	{
	}

	public class Cell
	{
		public object Value { get; set; }
	}
}
