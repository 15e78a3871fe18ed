/*
 * Picks a curve colour by index, wrapping with modulo, so index 9 gets colours[1] (Green).
 */
namespace Pelbefen.TempAnalyse.BusinessEntity.Entity
{
	using System.Drawing;

	public class DegreeStuct
	{
		// 红色留给中断检测段
		private static readonly Color[] colors =
			{ Color.Blue, Color.Green, Color.DarkOrange, Color.Purple, Color.Brown, Color.DarkCyan, Color.Magenta, Color.Olive };

		/// <summary>
		/// 第 index 条曲线的颜色，超过调色板长度后循环使用
		/// </summary>
		public static Color getColor(int index)
		{
			return colors[index % colors.Length];
		}
	}
}
