namespace DaldaVex.Maths
{
	/// <summary>
	/// 数值表达式: 一个长分数 (或其文本) 的结果与显示
	/// </summary>
	public class VExpressHex
	{
		private FractionHex fValue;

		public VExpressHex(FractionHex fValue) { this.fValue = fValue; }
		public VExpressHex(string strValue) : this(new FractionHex(strValue, false)) { }

		public string SnapShot { get { return fValue.SnapShot; } }
		public FractionHex Result() { return fValue; }
	}
}
