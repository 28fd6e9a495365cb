/*
 * An exception whose Message lists the missing environment variable names under a header that
 * names the environment file. Each constructor rebuilds the text into m_message, and so does every
 * set of MissingVariables, so the list only appears when it goes through that setter.
 */
using System;
using System.Collections;

namespace Sollavo.Util.Configuration
{
	[Serializable]
	public class MissingEnvironmentVariableException : Exception
	{
		private ICollection m_missingVariables;
		private string m_message;
        private string m_filename;

        public MissingEnvironmentVariableException()
        {
            rebuildMessage();
        }

        public MissingEnvironmentVariableException(string filename)
        {
            m_filename = filename;
            rebuildMessage();
        }

		public ICollection MissingVariables
		{
			get
			{
				return m_missingVariables;
			}

			set
			{
				m_missingVariables = value;
				rebuildMessage();
			}
		}

		public override string Message
		{
			get
			{
				return m_message;
			}
		}

		private void rebuildMessage()
		{
			System.Text.StringBuilder builder;

			builder = new System.Text.StringBuilder();
            builder.Append(string.Format("The following environmental variables were referenced in the source, but were not present in the environment file {0} :\n", m_filename));

			if (m_missingVariables != null)
			{
				// Each item is cast to string, so a collection holding other types throws here.
				foreach (string name in m_missingVariables)
				{
					builder.Append(name);
					builder.Append("\n");
				}
			}

			m_message = builder.ToString();
		}

		protected MissingEnvironmentVariableException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			// Only base state comes from info, so the rebuilt text is the header alone, with an
			// empty file name and no variable names.
			rebuildMessage();
		}
	}
}
