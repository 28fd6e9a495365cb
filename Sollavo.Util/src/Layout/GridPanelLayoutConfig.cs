using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

using Sollavo.Util.Configuration;

namespace Sollavo.Util.Layout
{
	/// <summary>
	/// Provides an implementation of the GridPanelLayout that is configurable.
	/// </summary>
	[Serializable]
	[XmlRoot( "GridLayout" )]
	[XmlInclude( typeof( GridPanelConfig ) )]
	[XmlInclude( typeof( PanelConfig ) )]
	[XmlInclude( typeof(GridPosition))]
	public class GridPanelLayoutConfig : Config, ILayoutConfig, ICloneable
	{
		private static GridPanelLayoutConfig s_instance = null;
		public const string USER_DATA_NAME_SPACE = "GridPanelLayout";

		private GridPanelLayout m_panelLayout;
		private string m_name = String.Empty;

		public GridPanelLayoutConfig()
		{
			m_panelLayout = new GridPanelLayout();
		}

		public GridPanelLayoutConfig( GridPanelLayoutConfig other )
		{
			m_panelLayout = new GridPanelLayout();
			copyFrom( other );

		}

		/// <summary>
		/// load() must return a GridPanelLayoutConfig. A null result makes copyFrom throw.
		/// </summary>
		public GridPanelLayoutConfig(string dirName, string fileName) :
			base(dirName, fileName, false, true)
		{
			m_panelLayout = new GridPanelLayout();
			copyFrom(load() as GridPanelLayoutConfig);

		}

		/// <summary>
		/// After this call s_instance is the object returned by load(), not the one constructed on
		/// the line above.
		/// </summary>
		public static void initConfig(string dirName, string fileName)
		{
			s_instance = new GridPanelLayoutConfig( dirName, fileName );
			s_instance = (GridPanelLayoutConfig) s_instance.load();
		}

		public static GridPanelLayoutConfig getInstance()
		{
			s_instance = (GridPanelLayoutConfig) checkInstance(s_instance);
			return s_instance;
		}

		/// <summary>
		/// Get the under lieing layout.
		/// </summary>
		[XmlIgnore]
		public GridPanelLayout PanelLayout
		{
			get {return m_panelLayout;}
		}

		/// <summary>
		/// Get implementation of the ILayout.
		/// </summary>
		public ILayout Layout
		{
			get {return PanelLayout;}
		}
		
		[XmlAttribute("Name")]
		public string Name
		{
			get {return m_name;}
			set {m_name = value;}
		}


		/// <summary>
		/// Get and set the number of rows. Setting the value will
		/// invalidate the layout and so always needs to be performed
		/// on the UI thread.
		/// </summary>
		[XmlAttribute( "Rows" )]
		public int Rows
		{
			get	{  return m_panelLayout.Rows; }
			set	{  m_panelLayout.Rows = value; }
		}

		/// <summary>
		/// Get and set the number of cols. Setting the value will
		/// invalidate the layout and so always needs to be performed
		/// on the UI thread.
		/// </summary>
		[XmlAttribute( "Cols" )]
		public int Cols
		{
			get { return m_panelLayout.Cols;  }
			set { m_panelLayout.Cols = value; }
		}
		
		/// <summary>
		/// Get and set the number of row separators. Setting the value will
		/// invalidate the layout and so always needs to be performed
		/// on the UI thread.
		/// </summary>
		[XmlAttribute( "RowSpacing" )]
		public int RowSpacing
		{
			get { return m_panelLayout.RowSpacing;  }
			set { m_panelLayout.RowSpacing = value; }
		}
		
		/// <summary>
		/// Get and set the number of col separators. Setting the value will
		/// invalidate the layout and so always needs to be performed
		/// on the UI thread.
		/// </summary>
		[XmlAttribute( "ColSpacing" )]
		public int ColSpacing
		{
			get { return m_panelLayout.ColSpacing;  }
			set { m_panelLayout.ColSpacing = value; }
		}

		/// <summary>
		/// Get and set the width to layout for. Setting the value will
		/// invalidate the layout.
		/// </summary>
		[XmlAttribute("Width")]
		public int Width
		{
			get { return m_panelLayout.Width;  }
			set { m_panelLayout.Width = value; }
		}
		
		/// <summary>
		/// Get and set the height to layout for. Setting the value will
		/// invalidate the layout.
		/// </summary>
		[XmlAttribute("Height")]
		public int Height
		{
			get { return m_panelLayout.Height;  }
			set { m_panelLayout.Height = value; }
		}
		
		/// <summary>
		/// Get and set the layout panels. Setting the panels will cause all current
		/// layout to be cleared out and the new layout configuration installed. 
		/// getting the panel configuration will return an array of panels to for 
		/// which the grid position and panel configuration makes up the GridPanelConfig
		/// instance.
		/// </summary>
		[XmlElement("GridPanel")]
		public GridPanelConfig[] GridPanels
		{
			// Panels come out in row-then-column order. Each Config is the live PanelConfig from
			// the layout, not a copy. Every layoutable must be a PanelConfig, or the foreach cast
			// throws.
			get 
			{
				GridPanelConfig[] panels = new GridPanelConfig[m_panelLayout.getLayoutableObjects().Count];
				
				int i = 0;
				
				foreach( PanelConfig panel in m_panelLayout.getLayoutableObjects() )
				{
					panels[i++] = new GridPanelConfig( 
						m_panelLayout.getCurrentGridPosition( panel),panel);
				}

				return panels;
			}
			// Each saved position is only a starting hint. Placement uses the Rows, Cols and Width
			// in effect at this moment, so set those first. Panels that no longer fit anywhere are
			// left out.
			set
			{
				m_panelLayout.removeAllLayoutable();

				if (value != null)
				{
					foreach( GridPanelConfig panel in value)
					{
						m_panelLayout.addLayoutable(panel.Config, panel.Position);
					}
				}
			}
		}

		/// <summary>
		/// returns an actual xml serialised version of this object so
		/// it can be saved.
		/// </summary>
		/// <returns></returns>
		public string toXml()
		{
			// StringWriter reports UTF-16, so the XML declaration names utf-16.
			XmlSerializer ser = new XmlSerializer( GetType() );
			StringBuilder sb = new StringBuilder();
			System.IO.StringWriter sw = new StringWriter( sb );
			ser.Serialize( sw, this );
			return sb.ToString();
		}

		/// <summary>
		/// Null or empty input leaves this config unchanged. DTDs are ignored rather than
		/// processed.
		/// </summary>
		public void initialiseFromXml( string xml )
		{
			if (!String.IsNullOrEmpty( xml ))
			{
				XmlSerializer ser = new XmlSerializer( GetType() );
				System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader( 
					new StringReader( xml ));
				reader.DtdProcessing = System.Xml.DtdProcessing.Ignore;
				ILayoutConfig newConfig = ser.Deserialize( reader ) as ILayoutConfig;
				copyFrom( newConfig );
			}
		}

		/// <summary>
		/// Get configuration from xml.
		/// </summary>
		/// <param name="xml">string of xml representing a serialized version of this
		/// object.</param>
		/// <returns>a serialized configuration</returns>
		public static GridPanelLayoutConfig fromXml( string xml )
		{
			if (xml == null || xml == "")
			{
				return null;
			}

			XmlSerializer ser = new XmlSerializer( typeof(GridPanelLayoutConfig) );
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(new StringReader( xml ));
			reader.DtdProcessing = System.Xml.DtdProcessing.Ignore;
			GridPanelLayoutConfig newConfig = ser.Deserialize( reader )
				as GridPanelLayoutConfig;

			return newConfig;
		}
		#region ICloneable Members

		public object Clone()
		{
			GridPanelLayoutConfig clone = new GridPanelLayoutConfig();
			clone.copyFrom( this );
			return clone;
		}

		#endregion

		/// <summary>
		/// Copys the configuration across from the specified config.
		/// </summary>
		/// <param name="other">the config to copy our of.</param>
		public void copyFrom( ILayoutConfig otherConfig )
		{
			if (otherConfig.GetType() != GetType())
				return;

			GridPanelLayoutConfig other = otherConfig as GridPanelLayoutConfig;
			// Grid dimensions are set before panels so the panels are placed against the new grid.
			// Each setter call recomputes cell sizes with the values set so far.
			Name = other.Name;
			Width = other.Width;
			Height = other.Height;
			Rows = other.Rows;
			Cols = other.Cols;
			RowSpacing = other.RowSpacing;
			ColSpacing = other.ColSpacing;

			//save panel config and set it in our constructed panels
			GridPanelConfig[] otherPanels = other.GridPanels;
			GridPanelConfig[] thisPanels = new GridPanelConfig[otherPanels.Length];
			int i = 0;
			foreach( GridPanelConfig panel in otherPanels )
			{
				thisPanels[i++] = new GridPanelConfig( panel );
			}
			GridPanels = thisPanels;
		}
	}
}
