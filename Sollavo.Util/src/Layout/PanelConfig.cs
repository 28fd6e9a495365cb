/*
 * A serializable panel description that the layout treats as an item to place. It holds a name, a
 * preferred size and a position in one Rectangle, plus a visibility flag. The layout reads the
 * size through getPreferredSize and writes the position through setPosition. Equality and hashing
 * use only the name, so two configs with the same name count as the same panel.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace Sollavo.Util.Layout
{
	/// <summary>
	/// Simple panel configuration class provides serializable
	/// configuration for a panel.
	/// </summary>
	[Serializable]
	public class PanelConfig : ILayoutable
	{
		private string m_name;
		/// <summary>
		/// Size is the preferred size and Location is the placed position. Left and Top are
		/// XmlIgnore, so only the size is saved.
		/// </summary>
		private Rectangle m_area = new Rectangle(0,0,0,0);
		private bool m_visible = true;

		public PanelConfig()
		{
		}

		/// <summary>
		/// Copies the name and size only. The position starts at (0,0) and Visible starts as true.
		/// </summary>
		public PanelConfig(PanelConfig other)
		{
			m_name = other.Name;
			m_area.Width = other.Width;
			m_area.Height = other.Height;
		}

		public PanelConfig(string name, int width, int height)
		{
			m_name = name;
			m_area.Width = width;
			m_area.Height = height;
		}

		[XmlAttribute("Name")]
		public string Name
		{
			get {return m_name;}
			set {m_name = value;}
		}

		/// <summary>
		/// 0 means "use the grid cell size" in getPreferredLayoutableSize, which the search for
		/// free cells uses too.
		/// </summary>
		[XmlAttribute("Width")]
		public virtual int Width
		{
			get {return m_area.Width;}
			set {m_area.Width = value;}
		}

		[XmlAttribute("Height")]
		public virtual int Height
		{
			get {return m_area.Height;}
			set {m_area.Height = value;}
		}

		[XmlIgnore]
		public virtual int Left
		{
			get {return m_area.X;}
			set {m_area.X = value;}
		}

		[XmlIgnore]
		public virtual int Top
		{
			get {return m_area.Y;}
			set {m_area.Y = value;}
		}

		[XmlIgnore]
		protected internal Rectangle Area
		{
			get {return m_area;}
		}

		#region ILayoutable Members

		public Size getPreferredSize()
		{
			return m_area.Size;
		}

		public Point getPosition()
		{
			return m_area.Location;
		}

		public void setPosition(Point position)
		{
			m_area.Location = position;
		}

		[XmlAttribute("Visible")]
		public bool Visible
		{
			get {return m_visible;}
			set {m_visible = value;}
		}

		#endregion

		public override bool Equals(object obj)
		{
			// Uses string ==, so two configs whose names are both null are equal.
			return obj != null && obj is PanelConfig && 
				(obj as PanelConfig).Name == Name;
		}

		public override int GetHashCode()
		{
			// Name must be set before hashing, because a null m_name throws here.
			return m_name.GetHashCode();
		}

		public override string ToString()
		{
			// Produces, for example, "A [{X=0,Y=0,Width=100,Height=50}]".
			return m_name + " [" + m_area.ToString() + "]";
		}
	}
}
