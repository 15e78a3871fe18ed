/*
 * Reads one record's XML file and reshapes its readings so that each reading time becomes one row,
 * with one column per probe. The typed schema is declared before ReadXml. A first pass over the
 * readings adds the probe columns. A second pass, in time order, finds or creates the row for each
 * time through the primary key and fills it.
 */
namespace Pelbefen.TempAnalyse.BusinessEntity.BizModel
{
	using System;
	using System.Data;

	public class ConvertRow
	{
		/// <summary>
		/// 读取申请号的数据文件 data\申请号.xml（DataSet.WriteXml 写出的表 温度 和 中断）。
		/// 返回的 Tables[0] 是中断记录；Tables[1] 每个读数时间一行，按时间升序：时间，每个测点一列（按首次出现的顺序，
		/// 该时间没有读数为 DBNull），最后一列 状态（该时间各读数中最小的 PointState，New 优先）。
		/// </summary>
		public DataSet getExcelDs(string record)
		{
			// The columns are typed before reading, so the values come back as DateTime, double
			// and int; the (int) casts below depend on that.
			DataSet source = new DataSet("记录");
			DataTable readings = source.Tables.Add("温度");
			readings.Columns.Add("时间", typeof(DateTime));
			readings.Columns.Add("测点", typeof(string));
			readings.Columns.Add("温度", typeof(double));
			readings.Columns.Add("状态", typeof(int));
			DataTable breaks = source.Tables.Add("中断");
			breaks.Columns.Add("开始时间", typeof(DateTime));
			breaks.Columns.Add("结束时间", typeof(DateTime));
			source.ReadXml(Config.CurrentDirectory + "\\data\\" + record + ".xml");

			DataTable detail = new DataTable("温度");
			detail.Columns.Add("时间", typeof(DateTime));
			foreach (DataRow reading in readings.Rows)
			{
				string point = reading["测点"].ToString();
				// Probe columns follow file order, not time order: readings 乙, 乙, 甲 give the
				// columns 时间, 乙, 甲, 状态.
				if (!detail.Columns.Contains(point))
					detail.Columns.Add(point, typeof(double));
			}
			detail.Columns.Add("状态", typeof(int));
			// Keying on the time lets Rows.Find merge every reading taken at the same time into
			// one row.
			detail.PrimaryKey = new DataColumn[] { detail.Columns["时间"] };

			// An empty filter selects every reading, and "时间" sorts them ascending, so rows are
			// added in time order.
			foreach (DataRow reading in readings.Select("", "时间"))
			{
				DataRow row = detail.Rows.Find(reading["时间"]);
				if (row == null)
				{
					row = detail.NewRow();
					row["时间"] = reading["时间"];
					// The row's state starts from this reading, so the Math.Min below never sees
					// DBNull.
					row["状态"] = reading["状态"];
					detail.Rows.Add(row);
				}
				row[reading["测点"].ToString()] = reading["温度"];
				// The lowest state wins: states 1 and then 0 at one time leave 0 (New).
				row["状态"] = Math.Min((int)row["状态"], (int)reading["状态"]);
			}

			DataSet result = new DataSet();
			// A DataTable can belong to only one DataSet, so the break table is copied before it
			// is added.
			result.Tables.Add(breaks.Copy());
			result.Tables.Add(detail);
			return result;
		}
	}
}
