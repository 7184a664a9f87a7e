/*
 * Owner-draws a list box whose entries are IconListBoxItem objects, each carrying text, an
 * optional image and an attached value. The control draws every row itself through OnDrawItem,
 * which casts the row's entry to IconListBoxItem. Once SetIconSize has been called, each row
 * paints the image in a fixed box at the left and the text in the remaining width. Otherwise the
 * text spans the whole row, and the item is flagged when its text is wider than the row.
 * SetIconSize should run before items are shown so the row height matches the icon height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace NewConceptEnglish
{
    /// <summary>
    /// Holds one row's data; Dispose only drops the image reference kept here.
    /// </summary>
    class IconListBoxItem : System.IDisposable
    {
        string _txt;
        Image _img;
        object _param;
        /// <summary>
        /// Set to true by the list box when the measured text is wider than its row, only in the
        /// layout without icons; nothing in the list box sets it back to false.
        /// </summary>
        public bool ShowTip;
        public string Text { get { return _txt; } set { _txt = value; } }
        public Image ItemImage { get { return _img; } set { _img = value; } }
        public object Param { get { return _param; } set { _param = value; } }
        public IconListBoxItem(string txt, Image img, object obj)
        {
            _txt = txt;
            _img = img;
            _param = obj;
        }
        public IconListBoxItem(string txt)
        {
            _txt = txt;
        }

        public override string ToString()
        {
            return _txt;
        }
        public void Dispose()
        {
            _img = null;
        }
    }
    class IconListBox : ListBox
    {
        private bool HasIcon;
        private int IconWidth;
        private int IconHeight;
        public IconListBox()
        {
            // Fixed owner-draw mode makes the control call OnDrawItem for every row, all with the
            // same ItemHeight.
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }
        public void SetIconSize(int w, int h)
        {
            this.HasIcon = true;
            this.IconWidth = w;
            this.IconHeight = h;
            // Row height follows the icon height so the image fills the row; for example, 32 by 32
            // icons give 32-pixel rows.
            ItemHeight = h;

        }
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();
            Graphics g = e.Graphics;
            StringFormat sf = new StringFormat();
            sf.Trimming = StringTrimming.EllipsisCharacter;
            sf.LineAlignment = StringAlignment.Center;
            try
            {
                // The cast throws for entries of another type, and indexing throws when Index is
                // -1, as on an empty list; either case is caught below and the row keeps only its
                // background and focus rectangle.
                IconListBoxItem item = (IconListBoxItem)Items[e.Index];
                SizeF size = g.MeasureString(item.Text, e.Font);
                if (HasIcon)
                {
                    if (item.ItemImage != null)
                    {
                        g.DrawImage(item.ItemImage, e.Bounds.Left, e.Bounds.Top, IconWidth, IconHeight);
                    }
                    // Text starts right after the icon and is centred vertically: with ItemHeight
                    // 32 and a measured height of 14, the text box starts (32 - 14) / 2 = 9 pixels
                    // below the row top.
                    RectangleF rec = new RectangleF(e.Bounds.Left + IconWidth, e.Bounds.Top + (ItemHeight - size.Height) / 2,
                        e.Bounds.Width - IconWidth, size.Height);
                    using (SolidBrush brush = new SolidBrush(e.ForeColor))
                        g.DrawString(item.Text, e.Font, brush, rec, sf);
                }
                else
                {
                    if (size.Width > e.Bounds.Width) item.ShowTip = true;
                    RectangleF rec = new RectangleF(e.Bounds.Left, e.Bounds.Top + (ItemHeight - size.Height) / 2,
                        e.Bounds.Width, size.Height);
                    using (SolidBrush brush = new SolidBrush(e.ForeColor))
                        g.DrawString(item.Text, e.Font, brush, rec, sf);
                }
            }
            catch
            {
                return;
            }
            finally
            {
                sf.Dispose();
            }
        }

    }


}
