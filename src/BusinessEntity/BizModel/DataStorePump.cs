namespace Pelbefen.TempAnalyse.BusinessEntity.BizModel
{
	public class DataStorePump
	{
		/// <summary>
		/// 测点读数的状态，按此顺序存为 0、1、2；New 开始一段曲线（第一个读数，或中断后的第一个读数）
		/// </summary>
		public enum PointState
		{
			New,
			Exist,
			CrackSection
		}
	}
}
