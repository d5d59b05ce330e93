/*
 * Text label shape. Content, position, font size and box size are public fields, each wrapped by
 * an A property that raises PropertyChanged only on change, and IText hands them to the renderer.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.Data.ShapeDefine
{
    public class Text : Shape, IText
    {
        public string Content;
        /// <summary>
        /// Position is kept apart from the inherited CenterX and CenterY, and IText.Position is
        /// built from PositionX and PositionY only.
        /// </summary>
        public float PositionX;
        public float PositionY;
        public int FontSize;
        public float Width;
        public float Height;

        #region Properties Addin

        /// <summary>
        /// Strings compare by value, so assigning an equal string from another source raises
        /// nothing.
        /// </summary>
        public string ContentA
        {
            get => Content;
            set
            {
                if (Content != value)
                {
                    Content = value;
                    OnPropertyChanged("ContentA");
                }
            }
        }

        public float PositionXA
        {
            get => PositionX;
            set
            {
                if (PositionX != value)
                {
                    PositionX = value;
                    OnPropertyChanged("PositionXA");
                }
            }
        }
        public float PositionYA
        {
            get => PositionY;
            set
            {
                if (PositionY != value)
                {
                    PositionY = value;
                    OnPropertyChanged("PositionYA");
                }
            }
        }
        public int FontSizeA
        {
            get => FontSize;
            set
            {
                if (FontSize != value)
                {
                    FontSize = value;
                    OnPropertyChanged("FontSizeA");
                }
            }
        }
        public float WidthA
        {
            get => Width;
            set
            {
                if (Width != value)
                {
                    Width = value;
                    OnPropertyChanged("WidthA");
                }
            }
        }
        public float HeightA
        {
            get => Height;
            set
            {
                if (Height != value)
                {
                    Height = value;
                    OnPropertyChanged("HeightA");
                }
            }
        }


        /// <summary>
        /// Each interface member reads the fields directly. Position is rebuilt on every read, so
        /// PositionX 10 and PositionY 20 give Point(10, 20), and Width and Height widen to double.
        /// </summary>
        string IText.Content => this.Content;

        System.Windows.Point IText.Position => new System.Windows.Point(this.PositionX, this.PositionY);

        double IText.Width => this.Width;

        double IText.Height => this.Height;

        int IText.FontSize => this.FontSize;

        #endregion
    }
}
