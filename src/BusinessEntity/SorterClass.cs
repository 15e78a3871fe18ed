/*
 * Orders ListView items by their text. The text is compared as times when both items parse and as
 * plain strings otherwise. The sign flips for Descending, and None makes every pair equal.
 */
namespace Pelbefen.TempAnalyse.BusinessEntity
{
	using System;
	using System.Collections;
	using System.Windows.Forms;

	/// <summary>
	/// 列表排序：按第一列（读数时间）排序，不是时间的值按文本排序
	/// </summary>
	public class SorterClass : IComparer
	{
		public SortOrder SortOrder { get; set; }

		public int Compare(object x, object y)
		{
			if (SortOrder == SortOrder.None)
				return 0;
			string textX = ((ListViewItem)x).Text;
			string textY = ((ListViewItem)y).Text;
			DateTime timeX, timeY;
			int result;
			// Both texts must parse; if only one does, the pair is compared as strings.
			if (DateTime.TryParse(textX, out timeX) && DateTime.TryParse(textY, out timeY))
				result = DateTime.Compare(timeX, timeY);
			else
				result = string.Compare(textX, textY);
			return SortOrder == SortOrder.Descending ? -result : result;
		}
	}
}
