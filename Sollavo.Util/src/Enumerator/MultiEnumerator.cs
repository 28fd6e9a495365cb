using System;
using System.Collections;

namespace Sollavo.Util.Enumerator
{
	/// <summary>
	/// Enumerates over several enumerators in turn, as if they were one.
	/// </summary>
	public class MultiEnumerator : IEnumerator
	{
		/// <summary>
		/// -1 means before the first enumerator. An index past the end means every enumerator is
		/// used up.
		/// </summary>
		private int m_index;
		private ArrayList m_enumerators = new ArrayList();

		public MultiEnumerator()
		{
			m_index = -1;
		}

		public void add(IEnumerator enumerator)
		{
			m_enumerators.Add(enumerator);
		}

		#region IEnumerator Members

		/// <summary>
		/// Inner enumerators are not reset here. Each one that can reset is reset when MoveNext
		/// reaches it again.
		/// </summary>
		public void Reset()
		{
			m_index = -1;
		}

		public object Current
		{
			get 
			{
                if (CurrentEnumerator == null)
                {
                    return null;
                }
                return CurrentEnumerator.Current;
			}
		}

        private IEnumerator CurrentEnumerator
        {
            get
            {
                if (m_index == -1 || m_index >= m_enumerators.Count)
                {
                    return null;
                }
                return (IEnumerator)m_enumerators[m_index];
            }
        }

		/// <summary>
		/// Advances the current enumerator. When it is exhausted, moves on and skips empty ones.
		/// Returns false once every enumerator is used up.
		/// </summary>
		public bool MoveNext()
		{
			bool success = false;
            bool
             trueWhenFailed = false;
			if (CurrentEnumerator==null)
				trueWhenFailed = true;
			else
			{
				success = CurrentEnumerator.MoveNext();
				if (success)
					return true;
				else
					trueWhenFailed = true;
			}
			while(trueWhenFailed)
			{
				m_index++;
				if (CurrentEnumerator!=null)
				{
					// Reset before the first MoveNext so each one starts from its beginning. One
					// that cannot reset, such as an iterator's, is taken from where it stands.
					try
					{
						CurrentEnumerator.Reset();
					}
					catch (NotSupportedException)
					{
					}
                    success = CurrentEnumerator.MoveNext();
                    trueWhenFailed = !success;
				}
				else
				{
					success = false;
					trueWhenFailed = false;
				}
			}
			return success;
		}

		#endregion
	}
}
