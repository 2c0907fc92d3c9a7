/*
 * Draws a strip of twelve function-key buttons and raises mcntFP_Click with the key number when an
 * enabled key is clicked. The five arrays are indexed by key number: slot 0 is not drawn or
 * clicked, slots 1 to 12 show normally, and slots 13 to 24 show while mblnShift is true. Callers
 * fill the arrays and then call Invalidate, or set mblnShift, to repaint. A disabled key is drawn
 * grey and never fires.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace cntFkeyPanel
{
    public class cntFkeyPanel : Control
    {
        public delegate void mcntFP_ClickEventHandler(object sender, int intFkey);
        public event mcntFP_ClickEventHandler mcntFP_Click;

        public bool[] mcntFPintF_FUNC = new bool[25];
        public string[] mcntFPstrL_NAME = new string[25];
        public string[] mcntFPstrB_NAME = new string[25];
        public Color[] mcntFPcolBColor = new Color[25];
        public Color[] mcntFPcolFColor = new Color[25];

        private bool mblnShiftValue;
        private int mintDownKey;

        public cntFkeyPanel()
        {
            // Never take focus: a click must not make the form validate the field being edited.
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            TabStop = false;
            mcntFP_Init();
        }

        public bool mblnShift
        {
            get { return mblnShiftValue; }
            set { if (mblnShiftValue != value) { mblnShiftValue = value; Invalidate(); } }
        }

        public void mcntFP_Init()
        {
            for (int intI = 0; intI <= 24; intI++)
            {
                mcntFPintF_FUNC[intI] = false;
                mcntFPstrL_NAME[intI] = "";
                mcntFPstrB_NAME[intI] = "";
                mcntFPcolBColor[intI] = SystemColors.Control;
                mcntFPcolFColor[intI] = Color.Black;
            }
            Invalidate();
        }

        private Rectangle fncRect(int intPos)
        {
            // Each edge is computed as Width*pos/12, so rounding does not build up. With Width
            // 100, key 0 starts at 0, key 1 at 8, key 2 at 16, and the last key ends at 100; the
            // -1 leaves a one-pixel gap between keys.
            int intL = Width * intPos / 12;
            return new Rectangle(intL, 0, Width * (intPos + 1) / 12 - intL - 1, Height - 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            // Shift selects the second bank, keys 13 to 24.
            int intBase = mblnShiftValue ? 12 : 0;
            using (Font fntSmall = new Font(Font.FontFamily, Font.Size * 0.8f))
            {
                for (int intPos = 0; intPos < 12; intPos++)
                {
                    int intKey = intBase + intPos + 1;
                    bool blnOn = mcntFPintF_FUNC[intKey];
                    Rectangle rect = fncRect(intPos);
                    Color colB = blnOn ? mcntFPcolBColor[intKey] : SystemColors.Control;
                    Color colF = blnOn ? mcntFPcolFColor[intKey] : SystemColors.GrayText;
                    using (SolidBrush brs = new SolidBrush(colB)) g.FillRectangle(brs, rect);
                    ControlPaint.DrawBorder3D(g, rect, Border3DStyle.Raised);
                    // The top third holds the small caption from mcntFPstrL_NAME and the rest
                    // holds the main caption.
                    int intH = rect.Height / 3;
                    Rectangle rectL = new Rectangle(rect.X + 2, rect.Y + 2, rect.Width - 4, intH);
                    Rectangle rectB = new Rectangle(rect.X + 2, rectL.Bottom, rect.Width - 4, rect.Bottom - 2 - rectL.Bottom);
                    TextFormatFlags flg = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter
                        | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix;
                    TextRenderer.DrawText(g, mcntFPstrL_NAME[intKey] ?? "", fntSmall, rectL,
                        blnOn ? ForeColor : SystemColors.GrayText, flg);
                    TextRenderer.DrawText(g, mcntFPstrB_NAME[intKey] ?? "", Font, rectB, colF, flg);
                }
            }
        }

        private int fncKey(int intX)
        {
            if (Width <= 0) return 0;
            // Reverses fncRect. With Width 120 and no shift, x 0 to 9 gives key 1 and x 115 gives
            // key 12, and the clamp keeps any x within keys 1 to 12.
            return (mblnShiftValue ? 12 : 0) + Math.Min(11, Math.Max(0, intX * 12 / Width)) + 1;
        }

        // Fire on button-up over the same key as the button-down, so fast repeated clicks all count.
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            mintDownKey = e.Button == MouseButtons.Left ? fncKey(e.X) : 0;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            int intKey = mintDownKey;
            mintDownKey = 0;
            // Moving off the key, or out of the control, before release cancels the click.
            // mintDownKey is cleared first so a later button-up cannot reuse an old button-down.
            if (e.Button != MouseButtons.Left || intKey == 0 || !ClientRectangle.Contains(e.Location) || fncKey(e.X) != intKey) return;
            if (mcntFPintF_FUNC[intKey] && mcntFP_Click != null) mcntFP_Click(this, intKey);
        }
    }
}
