using System;

namespace Sollavo.Util.Statistics
{
	/// <summary>
	/// y = a + b*x + c*x^2. For example a=1, b=2, c=3 at x=2 gives 1 + 4 + 12 = 17.
	/// </summary>
	[Serializable]
	public class QuadraticFunction : ICurve
	{
		private double m_aFactor;
		private double m_bFactor;
		private double m_cFactor;

		public QuadraticFunction(double aFactor, double bFactor, double cFactor)
		{
			m_aFactor = aFactor;
			m_bFactor = bFactor;
			m_cFactor = cFactor;
		}

		/// <summary>
		/// Returns the A Factor in <tt>y = a+bx + Cx^2</tt> such that
		/// <i>a</i> is returned.
		/// </summary>
		public double AFactor
		{
			get
			{
				return m_aFactor;
			}
		}

		/// <summary>
		/// Returns the B Factor in <tt>y = a+bx + Cx^2</tt> such that
		/// <i>b</i> is returned.
		/// </summary>
		public double BFactor
		{
			get
			{
				return m_bFactor;
			}
		}

		/// <summary>
		/// Returns the C Factor in <tt>y = a+bx + Cx^2</tt> such that
		/// <i>c</i> is returned.
		/// </summary>
		public double CFactor
		{
			get
			{
				return m_cFactor;
			}
		}

		public double getYValue(double xValue)
		{
			return m_aFactor+(m_bFactor*xValue)+(m_cFactor*xValue*xValue);
		}

	}
}
