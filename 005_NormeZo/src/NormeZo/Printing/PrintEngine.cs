using System.Drawing;
using System.Drawing.Printing;
using System;
using System.Collections;
using System.Windows.Forms;
using NormeZo.Properties;
using NormeZo.License;
using NormeZo.Analyse;

namespace NormeZo.Printing
{
    public abstract class PrintEngine : System.Drawing.Printing.PrintDocument
    {
        /// <summary>
        /// Inputs that each subclass turns into PrintElements in OnBeginPrint, in the same order.
        /// The property has only a getter; the list is replaced as a whole by clearPrintObjects.
        /// </summary>
        public ArrayList PrintObjects
        {
            get
            { return _printObjects; }
        }
        private ArrayList _printObjects;

        protected ArrayList PrintElements
        {
            get { return _printElements; }
            set { _printElements = value; }
        }
        private ArrayList _printElements;

        /// <summary>
        /// The font that text primitives read in both CalculateHeight and Draw. Subclasses swap it
        /// in the middle of a page, so a height or a drawing depends on the font set at the moment
        /// of the call.
        /// </summary>
        public Font PrintFont
        {
            set { _printFont = value; }
            get { return _printFont; }
        }
        private Font _printFont;

        public Brush PrintBrush
        {
            get { return _printBrush; } protected set { _printBrush = value; } }
        private Brush _printBrush;

        /// <summary>
        /// Drawn on every page by the subclasses. Its text may hold bracketed tokens, which are
        /// resolved only when a PrintPrimitiveText draws through ReplaceTokens.
        /// </summary>
        public PrintElement Header
        {
            get { return _header; }
            set { _header = value; }
        }
        private PrintElement _header;

        public PrintElement Footer
        {
            get { return _footer; }
            set { _footer = value; }
        }
        private PrintElement _footer;

        public string Title { get; set; }

        /// <summary>
        /// Header and footer start empty and have a null printable source, so subclasses fill them
        /// with AddText and similar calls after calling this.
        /// </summary>
        protected void init()
        {
            _printObjects = new ArrayList();
            _printElements = new ArrayList();
            _printFont = new Font("Arial", 11);
            _printBrush = Brushes.Black;
            _header = new PrintElement(null);
            _footer = new PrintElement(null);
        }

        public void AddPrintObject(IPrintable printObject) {
            _printObjects.Add(printObject);
        }

        public void RemovePrintObject(Object printObject)
        {
            _printObjects.Remove(printObject);
        }

        /// <summary>
        /// Swaps in a new list instead of clearing the old one, so a reference taken earlier from
        /// PrintObjects keeps its old contents.
        /// </summary>
        public void clearPrintObjects() {
            _printObjects = new ArrayList();
        }

        /// <summary>
        /// The dialog starts from the current PrinterSettings. Only OK copies the chosen settings
        /// back and starts Print; Cancel leaves the settings unchanged and prints nothing.
        /// </summary>
        public void ShowPrintDialog() {
            PrintDialog printDialog = new PrintDialog();
            printDialog.PrinterSettings = PrinterSettings;
            printDialog.Document = this;
            printDialog.UseEXDialog = true;
            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                PrinterSettings = printDialog.PrinterSettings;
                try 
				{
                    Print();
                }
                catch (Exception ){}
            }
        }

        public void ShowPreview() 
		{
            PrintPreviewDialog ppd = new PrintPreviewDialog(); 
			// set size of PrintPreviewDialog from properties
			ppd.ClientSize = Settings.Default.PrintEnginePreviewSize;
            ppd.Document = this; 
			ppd.ShowIcon = false;
            ppd.ShowDialog();
			// save size of PrintPreviewDialog
			Settings.Default.PrintEnginePreviewSize = ppd.ClientSize;
			Settings.Default.Save();
		}

        public void ShowPageSettings() 
		{
            PageSetupDialog psd = new PageSetupDialog();
			var pageSettings = DefaultPageSettings;
			psd.PageSettings = pageSettings;
			// Only OK replaces DefaultPageSettings; Cancel keeps the previous settings.
			if (psd.ShowDialog() == DialogResult.OK) DefaultPageSettings = psd.PageSettings;
        }

        public virtual string ReplaceTokens(string buf)
        {
			// kein aktuelles Abo vorhanden, Standard-Copyright benutzen
			if (!Program.License.IsServiceSubscriptionLicenseValid || !Settings.Default.useCustomerData) 
			{
				buf = buf.Replace("[Copyright]", "© " + DateTime.Now.Year + " "+ Resource.S_Printing_Copyright2);
				buf = buf.Replace("[CopyrightAddress]", Resource.S_Printing_Copyright_Address);
				buf = buf.Replace("[CopyrightTel]", Resource.S_Printing_Copyright_Tel);
				buf = buf.Replace("[CopyrightFax]", Resource.S_Printing_Copyright_Fax);
				buf = buf.Replace("[CopyrightEmail]",Resource.S_Printing_Copyright_EMail);
			} else {
				// es existiert eine aktuell gültige Subscription 
				// hole vom Server die entsprechenden Daten
				// Kundenlexikon holen
				var Automail_eMail = Automail.Kundenwert_suchen("Mail"); 
				var Automail_Telefon = Automail.Kundenwert_suchen("Telefon"); 
				var Automail_Fax = Automail.Kundenwert_suchen("Fax"); 
				var Automail_Strasse = Automail.Kundenwert_suchen("Strasse"); 
				var Automail_PLZ = Automail.Kundenwert_suchen("PLZ"); 
				var Automail_Stadt = Automail.Kundenwert_suchen("Stadt"); 
				var Automail_Name = Automail.Kundenwert_suchen("Organisation");

				// set tokens
				buf = buf.Replace("[Copyright]", ScriptFourStepComparisonDisplay.decideIfThere(Automail_Name, Automail_Name));
				// The address is built from street, postal code and city. Each part goes to
				// decideIfThere separately with its own separator attached (", " after the street,
				// " " after the postal code).
				buf = buf.Replace("[CopyrightAddress]", ScriptFourStepComparisonDisplay.decideIfThere(Automail_Strasse, Automail_Strasse + ", ") + ScriptFourStepComparisonDisplay.decideIfThere(Automail_PLZ, Automail_PLZ + " ") + ScriptFourStepComparisonDisplay.decideIfThere(Automail_Stadt, Automail_Stadt));
				buf = buf.Replace("[CopyrightTel]", ScriptFourStepComparisonDisplay.decideIfThere(Automail_Telefon, Resource.S_Printing_Copyright_TelText + " " + Automail_Telefon));
				buf = buf.Replace("[CopyrightFax]", ScriptFourStepComparisonDisplay.decideIfThere(Automail_Fax, Resource.S_Printing_Copyright_FaxText + " " + Automail_Fax));
				buf = buf.Replace("[CopyrightEmail]", ScriptFourStepComparisonDisplay.decideIfThere(Automail_eMail, Resource.S_Printing_Copyright_EMailText + " " + Automail_eMail));
			}
			return buf;
        }
    }
}
