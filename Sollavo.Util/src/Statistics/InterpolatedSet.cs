using System;
using System.Collections;

namespace Sollavo.Util.Statistics
{
	public class InterpolatedSet : ICurve
	{
		/// <summary>
		/// Keyed by x and kept in ascending order, so the scan can stop at the first larger key.
		/// Adding a duplicate x throws.
		/// </summary>
		private SortedList m_points = new SortedList();

		public InterpolatedSet()
		{
		}

		public void addPoint(double x, double y)
		{
			m_points.Add(x, y);
		}

		public double getYValue(double xValue)
		{
			// Double.MinValue marks "no neighbour found".
			double prevKey = Double.MinValue;
			double nextKey = Double.MinValue;

			if (m_points.Contains(xValue)) return (double) m_points[xValue];

			IDictionaryEnumerator iterator = m_points.GetEnumerator();
			while (iterator.MoveNext())
			{
				double key = (double) iterator.Key;
				if (key < xValue
					&& key > prevKey)
				{
					prevKey = key;
				}

				if (key > xValue)
				{
					nextKey = key;
					break;

				}
			}

			// Below the first point the result is clamped to the first y; above the last point it
			// is clamped to the last y.
			if (prevKey == Double.MinValue)
			{
				// The prev key could not be found because scan
				// values are smaller than x.
				// Return the next minimum value
				return (double) m_points[nextKey];
			}
			if (nextKey == Double.MinValue)
			{
				// The next key could not be found because scan
				// values are larger than x.
				// Return the next value
				return (double) m_points[prevKey];
			}

			// Linear interpolation. With points (0,10) and (4,30), x=1 gives factor 0.25 and y =
			// 10 + 20*0.25 = 15.
			double factor	= (xValue-prevKey) / (nextKey-prevKey);
			double lowerY	= (double) m_points[prevKey];
			double upperY	= (double) m_points[nextKey];

			// Interpolation is normal y = m_a + (m_b - m_a)*c y intercept
			return lowerY	+ ((upperY - lowerY) * factor);
		}
	}
}
