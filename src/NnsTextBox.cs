using System.Windows.Forms;

namespace NnsTextBox
{
    public class NnsTextBox : TextBox
    {
        private bool mblnErrValue = false;

        // True while the box holds a value it flagged as invalid.
        public bool NnsErrValue
        {
            get { return mblnErrValue; }
            set { mblnErrValue = value; }
        }
    }
}
