/*
 * Pairs a grid position with a panel configuration so the pair can be XML serialized. The
 * XmlInclude attributes register both member types with the serializer.
 */
using System;
using System.Xml.Serialization;

namespace Sollavo.Util.Layout
{
	/// <summary>
	/// combine position and panel config object into object that can be saved.
	/// </summary>
	[Serializable]
	[XmlInclude( typeof( PanelConfig ) )]
	[XmlInclude( typeof( GridPosition ) )]
	public class GridPanelConfig
	{
		private GridPosition m_gridPosition;
		private PanelConfig m_panelConfig;
		public GridPanelConfig()
		{
		}

		/// <summary>
		/// Builds a new position and a new panel config, so later changes to the copy do not reach
		/// other.
		/// </summary>
		public GridPanelConfig( GridPanelConfig other )
		{
			m_gridPosition = new GridPosition( other.Position );
			m_panelConfig = new PanelConfig( other.Config );
		}

		/// <summary>
		/// Stores both references as given, without copying them.
		/// </summary>
		public GridPanelConfig(GridPosition position, PanelConfig panelConfig)
		{
			m_gridPosition = position;
			m_panelConfig = panelConfig;
		}

		[XmlElement( "Position" )]
		public GridPosition Position
		{
			get { return m_gridPosition; }
			set { m_gridPosition = value; }
		}

		[XmlElement("Config")]
		public PanelConfig Config
		{
			get { return m_panelConfig; }
			set { m_panelConfig = value; }
		}
	}
}
