namespace MT0302
{
    public partial class frmMT0302
    {
        /// <summary>
        /// The screen definition file MT0302.xml beside the program. Xml区分 to Xml伝票番号 hold nine
        /// comma-separated fields each: name, Level (0 hides), initial value, TabIndex, TabStop,
        /// next item, set, memo 1, memo 2. XmlSYOHN to XmlSIIRE are the words the screen uses.
        /// </summary>
        public class XmlData
        {
            public string XmlTitle, XmlMyPrinter;
            public string Xml区分, Xml委託仕入, Xml特売仕入, Xml伝票印刷, Xml店舗, Xml仕入先, Xml担当者, Xml備考, Xml帳合先;
            public string Xml処理日付, Xml伝票日付, Xml伝票番号;
            public string XmlSYOHN, XmlTANTO, XmlBUMON, XmlSIIRE;
        }
    }
}
