// Stand-in for the GdPicture 9 imaging SDK's text annotation, written from the PDF to TIFF
// engine's calls; AnnotationManager draws it.
using System.Drawing;

namespace GdPicture9
{
    /// <summary>
    /// A text in a box on an image. Made by AnnotationManager.AddTextAnnot.
    /// </summary>
    public class AnnotationText
    {
        internal AnnotationText(float left, float top, float width, float height, string text)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
            Text = text;
        }

        /// <summary>
        /// The box, in inches from the image's top left corner.
        /// </summary>
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public string Text { get; set; }

        public Color ForeColor { get; set; } = Color.Black;

        /// <summary>
        /// When true, BurnAnnotationsToPage(false) leaves this annotation out.
        /// </summary>
        public bool PreventBurning { get; set; } = false;

        /// <summary>
        /// Degrees about the box centre; negative turns counter-clockwise, so -45 runs the text
        /// up from bottom left to top right.
        /// </summary>
        public float Rotation { get; set; } = 0;

        /// <summary>
        /// 0 (invisible) to 1 (solid); multiplies ForeColor's own alpha.
        /// </summary>
        public float Opacity { get; set; } = 1;

        /// <summary>
        /// Kept, but no border is drawn: the annotation has no border colour here.
        /// </summary>
        public float BorderWidth { get; set; } = 0;

        /// <summary>
        /// Horizontal and vertical placement of the text in the box.
        /// </summary>
        public StringAlignment Alignment { get; set; } = StringAlignment.Near;
        public StringAlignment LineAlignment { get; set; } = StringAlignment.Near;

        /// <summary>
        /// In points (1/72 inch) at the image's resolution.
        /// </summary>
        public float FontSize { get; set; } = 12;
    }
}
