/*
 * Options panel for TCP/IP games: the designer adds a group box to the inherited controls, and
 * saveOptions turns each registered control of four known types into an XML element that the
 * game's start sends to the external program.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;

namespace NormeZo.Games
   {
public partial class TcpIpGameAdvancedOptions : GameMetaAdvancedOptions
   {
   private GroupBox _prototypeOptions;

   public TcpIpGameAdvancedOptions()
      {
      InitializeComponent();

      loadDefaultSettings( this);
      }

   /// <summary>
   /// Builds an element named after the short name with one child per control, keyed by its
   /// dictionary key; the type test is exact, so subclasses and other control types are left out.
   /// The int cast truncates NumericUpDown values, so 2.7 is written as 2, and a ComboBox with
   /// nothing selected is written as -1.
   /// </summary>
   public override XElement saveOptions(string shortName)
      {
      XElement options = new XElement(shortName);

      foreach (KeyValuePair<string, System.Windows.Forms.Control> kvp in _optionsControls)
         {
         if( kvp.Value.GetType() == typeof(NumericUpDown))
            {
            options.Add(new XElement(new XElement(kvp.Key, (int)(kvp.Value as NumericUpDown).Value)));
            }
         else if( kvp.Value.GetType() == typeof(TrackBar))
            {
            options.Add(new XElement(new XElement(kvp.Key, (int)(kvp.Value as TrackBar).Value)));
            }
         else if( kvp.Value.GetType() == typeof(CheckBox))
            {
            options.Add(new XElement(new XElement(kvp.Key, (bool)(kvp.Value as CheckBox).Checked)));
            }
         else if( kvp.Value.GetType() == typeof(ComboBox))
            {
            options.Add(new XElement(new XElement(kvp.Key, (int)(kvp.Value as ComboBox).SelectedIndex)));
            }
         }// foreach

      return options;
      }

   

   private void difficultyChangedHandler(object sender, System.EventArgs e)
      {
      switch( Difficulty)
         {
         case 0:
            {
            break;
            }
         case 1:
            {
            break;
            }
         case 2:
            {
            break;
            }
         case 3:
            {
            break;
            }
         }
      }

   /// <summary>
   /// Runs on the Load event wired by the designer, so the difficulty handler is attached when the
   /// panel loads rather than in the constructor.
   /// </summary>
   private void TemplateAdvancedOptions_Load(object sender, System.EventArgs e)
      {
      _comboBoxDifficulty.SelectedIndexChanged += new System.EventHandler(difficultyChangedHandler);
      }
   }// class TcpIpGameAdvancedOptions : GameMetaAdvancedOptions
}// namespace
