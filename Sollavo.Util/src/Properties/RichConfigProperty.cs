using System;

namespace Sollavo.Util.Properties {
	///<summary>
	/// This attribute is to define additional information about how a csharp
	/// property should be edited within the PropertyBinderEditor.
	///</summary>
	public class RichConfigProperty : Attribute {
		private string m_displayName;
		private string m_editorHint;

		public RichConfigProperty(string displayName, string editorHint) {
			m_displayName = displayName;
			m_editorHint = editorHint;
		}
		/// <summary>
		/// The editor hint becomes empty rather than null.
		/// </summary>
		public RichConfigProperty(string displayName) : this(displayName, "") {}

		public string DisplayName {
			get { return m_displayName; }
		}

		public string EditorHint {
			get { return m_editorHint; }
		}
	}
}
