/*
 * A ComboBox that draws its own rows, each with a square image on the left sized to the row height
 * and the item text to its right. Items can be ImageComboItem components, whose ToString comes
 * from their Item object, or any other object drawn by its ToString with no image. The constructor
 * sets base.DrawMode to an owner-draw mode, and the public DrawMode property hides the base one so
 * the mode cannot be changed through it. Dispose also disposes every ImageComboItem still in
 * Items. The nested collection editor lets the designer add ImageComboItem entries to Items.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

namespace Sollavo.TalvelixComAddin.Controls
{
    public class ImageCombo : System.Windows.Forms.ComboBox
    {
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Last selected index handled by OnSelectedIndexChanged; -1 means no selection yet.
        /// </summary>
        private int currentIndex = -1;

        public ImageCombo()
        {
            InitializeComponent();

            // Assigned on base because the DrawMode property declared below discards whatever is
            // set on it.
            base.DrawMode = DrawMode.OwnerDrawVariable;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }

                // Only ImageComboItem entries are disposed here; any other item objects are left
                // alone.
                if (this.Items != null)
                {
                    foreach (object obj in this.Items)
                    {
                        if (obj is ImageComboItem)
                        {
                            ((ImageComboItem) obj).Dispose();
                        }
                    }
                }
            }
            base.Dispose( disposing );
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
		}
		#endregion

        #region Properties
        /// <summary>
        /// Gets or sets a value denoting the DrawMode for the items.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new System.Windows.Forms.DrawMode DrawMode
        {
            // Always reports OwnerDrawFixed, whatever base.DrawMode holds, and the setter ignores
            // its value.
            get
            {
                return System.Windows.Forms.DrawMode.OwnerDrawFixed;
            }
            set
            {
                ;
            }
        }
        /// <summary>
        /// Gets the object collection used to store items within
        /// this control.
        /// </summary>
        [Editor(typeof(ImageComboItemEditor), typeof(System.Drawing.Design.UITypeEditor)),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new System.Windows.Forms.ComboBox.ObjectCollection Items
        {
            // Redeclared only to attach the collection editor and content serialization; it
            // returns the base collection itself.
            get
            {
                return base.Items;
            }
        }
        #endregion

        #region Event Handlers
        protected override void OnDrawItem( DrawItemEventArgs e )
        {
            // An index of -1 or one past the last item means there is no item to draw.
            if ( e.Index == -1 || e.Index > base.Items.Count-1 )
            {
                //Nothing to draw
                return;
            }

            //Draw background
            e.DrawBackground(); 

            //Determine sizings of the rects
            //imgRect == image rectangle
            // HEIGHT == WIDTH here
            Rectangle imgRect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Height, e.Bounds.Height);
            // Example: bounds at (0,0) sized 200x16 give an image square of (0,0,16,16) and a text
            // area running from x=18 to x=200.
            RectangleF txtRect = RectangleF.FromLTRB(imgRect.Right + 2, e.Bounds.Top, e.Bounds.Right, e.Bounds.Bottom);

            //Is this item of the custom type?
            if (base.Items[e.Index] is ImageComboItem)
            {
                //Draw the image for this index
                ImageComboItem curItem = (ImageComboItem) base.Items[e.Index];
                // An item without an image still reserves its square, so its text lines up with
                // the other rows.
                if (curItem.Image != null)
                {
                    // The image is scaled into the square whatever its own proportions.
                    e.Graphics.DrawImage(curItem.Image,imgRect);
                }
            }

            //Create a graphic brush set to this control's fore color
            SolidBrush b = new SolidBrush(this.ForeColor);

            //Is this item selected?
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                // Selected rows switch to highlight text so the text stays readable on the
                // highlight background drawn by DrawBackground.
                b.Color = SystemColors.HighlightText;
            }

            //Create the string format
            StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);

            //set to center the item vertically within the row
            sf.LineAlignment = StringAlignment.Center;
            // NoWrap together with ellipsis trimming keeps each row to one line and cuts long text
            // with "...".
            sf.Trimming = StringTrimming.EllipsisCharacter;

            //draw the string
            e.Graphics.DrawString(
                //Text
                base.Items[e.Index].ToString(),
                //font
                this.Font,
                //brush to draw with
                b,
                //bounding area
                txtRect,
                //format
                sf
                );
            
            //Cleanup
            b.Dispose();
        }

        /// <summary>
        /// RefreshItem runs only when the index actually changes, but the base event is raised on
        /// every call.
        /// </summary>
        protected override void OnSelectedIndexChanged( System.EventArgs e )
        {
            if ( this.SelectedIndex != currentIndex )
            {
                currentIndex = this.SelectedIndex;
                if ( this.SelectedIndex > -1 )
                {
                    this.RefreshItem( this.SelectedIndex );
                }
            }
            base.OnSelectedIndexChanged( e );
        }
        #endregion

        /// <summary>
        /// Gives the designer's Items editor ImageComboItem as the type of each new entry.
        /// </summary>
        private class ImageComboItemEditor : System.ComponentModel.Design.CollectionEditor
        {
            public ImageComboItemEditor ( System.Type type ) : base ( type )
            {

            }

            protected override System.Type CreateCollectionItemType()
            {
                return typeof(ImageComboItem);
            }
        }
    }

    /// <summary>
    /// A Component so the designer can create and serialize it, while DesignTimeVisible(false)
    /// keeps it off the component tray.
    /// </summary>
    [DesignTimeVisible(false)]
    public class ImageComboItem : System.ComponentModel.Component
    {
        private int m_preferredIndex = -1;
        private object m_object;
        private System.Drawing.Image m_Image;

        public ImageComboItem()
        {
        }

        /// <summary>
        /// The StringConverter lets the property grid edit Item as plain text.
        /// </summary>
        [TypeConverter(typeof(StringConverter))]
        public object Item
        {
            get
            {
                return m_object;
            }
            set
            {
                m_object = value;
            }
        }

        public System.Drawing.Image Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                m_Image = value;
            }
        }

        public int PreferredIndex
        {
            get
            {
                return this.m_preferredIndex;
            }
            set
            {
                this.m_preferredIndex = value;
            }
        }
            
        /// <summary>
        /// A null Item yields an empty string, which OnDrawItem draws as a blank row label.
        /// </summary>
        public override string ToString()
        {
            if ( m_object == null ) return string.Empty;
            else return m_object.ToString();
                
            
        }
    }
}
