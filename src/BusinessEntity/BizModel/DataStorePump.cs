namespace Pelbefen.TempAnalyse.BusinessEntity.BizModel
{
	public class DataStorePump
	{
		/// <summary>
		/// 测点读数的状态，按此顺序存为 0、1、2；New 表示中断后重新开始
		/// </summary>
		public enum PointState
		{
			New,
			Exist,
			CrackSection
		}
	}
}
