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
            for (int mintI = 0; mintI <= 24; mintI++)
            {
                mcntFPintF_FUNC[mintI] = false;
                mcntFPstrL_NAME[mintI] = "";
                mcntFPstrB_NAME[mintI] = "";
                mcntFPcolBColor[mintI] = SystemColors.Control;
                mcntFPcolFColor[mintI] = Color.Black;
            }
            Invalidate();
        }

        private Rectangle mfncRect(int mintPos)
        {
            int mintL = Width * mintPos / 12;
            return new Rectangle(mintL, 0, Width * (mintPos + 1) / 12 - mintL - 1, Height - 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            int mintBase = mblnShiftValue ? 12 : 0;
            using (Font mfntSmall = new Font(Font.FontFamily, Font.Size * 0.8f))
            {
                for (int mintPos = 0; mintPos < 12; mintPos++)
                {
                    int mintKey = mintBase + mintPos + 1;
                    bool mblnOn = mcntFPintF_FUNC[mintKey];
                    Rectangle mrect = mfncRect(mintPos);
                    Color mcolB = mblnOn ? mcntFPcolBColor[mintKey] : SystemColors.Control;
                    Color mcolF = mblnOn ? mcntFPcolFColor[mintKey] : SystemColors.GrayText;
                    using (SolidBrush mbrs = new SolidBrush(mcolB)) g.FillRectangle(mbrs, mrect);
                    ControlPaint.DrawBorder3D(g, mrect, Border3DStyle.Raised);
                    int mintH = mrect.Height / 3;
                    Rectangle mrectL = new Rectangle(mrect.X + 2, mrect.Y + 2, mrect.Width - 4, mintH);
                    Rectangle mrectB = new Rectangle(mrect.X + 2, mrectL.Bottom, mrect.Width - 4, mrect.Bottom - 2 - mrectL.Bottom);
                    TextFormatFlags mflg = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter
                        | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix;
                    TextRenderer.DrawText(g, mcntFPstrL_NAME[mintKey] ?? "", mfntSmall, mrectL,
                        mblnOn ? ForeColor : SystemColors.GrayText, mflg);
                    TextRenderer.DrawText(g, mcntFPstrB_NAME[mintKey] ?? "", Font, mrectB, mcolF, mflg);
                }
            }
        }

        private int mfncKey(int mintX)
        {
            if (Width <= 0) return 0;
            return (mblnShiftValue ? 12 : 0) + Math.Min(11, Math.Max(0, mintX * 12 / Width)) + 1;
        }

        // Fire on button-up over the same key as the button-down, so fast repeated clicks all count.
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            mintDownKey = e.Button == MouseButtons.Left ? mfncKey(e.X) : 0;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            int mintKey = mintDownKey;
            mintDownKey = 0;
            if (e.Button != MouseButtons.Left || mintKey == 0 || !ClientRectangle.Contains(e.Location) || mfncKey(e.X) != mintKey) return;
            if (mcntFPintF_FUNC[mintKey] && mcntFP_Click != null) mcntFP_Click(this, mintKey);
        }
    }
}
