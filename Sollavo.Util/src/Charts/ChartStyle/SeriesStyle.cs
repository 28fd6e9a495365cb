namespace Sollavo.Util.Charts.ChartStyle
{
	/// <summary>
	/// The style of one chart series. ChartStyle only names this type and its collection; no code
	/// reads their members yet.
	/// </summary>
	public class SeriesStyle
	{
		public SeriesStyle()
		{
		}
	}

	public class SeriesStyleCollection<T> where T : SeriesStyle
	{
		public SeriesStyleCollection()
		{
		}
	}
}
