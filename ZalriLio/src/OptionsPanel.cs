/*
 * Builds one editor row per option of the assigned controller inside a scrolling panel, and each
 * editor writes every change straight back to its option. Setting Controller rebuilds the rows.
 * Each editor keeps its option in Tag. The mouse handlers read that option to fill the description
 * label and raise OptionHotTracked with it on enter, and with null on leave.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows every option of its Controller as an editor (a check box for a switch, a number box for a
/// count, a list for a choice), with the description of the option under the mouse below them.
/// </summary>
internal class OptionsPanel : UserControl, IOptionPanel
{
   public event OptionHotTrackEventHandler OptionHotTracked;

   public OptionsPanel()
      {
      m_Description.Dock = DockStyle.Bottom;
      m_Description.Height = 48;
      m_Description.ForeColor = SystemColors.GrayText;
      m_Description.Name = "m_Description";
      m_Editors.Dock = DockStyle.Fill;
      m_Editors.AutoScroll = true;
      m_Editors.Name = "m_Editors";
      // The fill panel is added before the bottom label, so the label docks first and the editors
      // get only the space left above it.
      Controls.Add( m_Editors );
      Controls.Add( m_Description );
      Size = new Size( 420, 380 );
      }

   public AnalysisOptionsComponent Controller
      {
      get
         {
         return m_Controller;
         }
      set
         {
         m_Controller = value;
         // Every assignment, even of the same controller, throws away the old editors and builds
         // new ones from the current values.
         BuildEditors();
         }
      }

   void BuildEditors()
      {
      m_Editors.Controls.Clear();
      // With no controller, the panel stays empty after the clear.
      if (m_Controller == null)
         return;

      int top = 8;
      foreach (IOptionValue value in m_Controller.Values)
         {
         // Every value must be an AnalysisOptionsComponent.OptionValue, because any other
         // implementation makes this cast throw.
         AnalysisOptionsComponent.OptionValue option = (AnalysisOptionsComponent.OptionValue)value;
         Control editor = CreateEditor( option );
         editor.Name = "m_" + option.Identifier;
         editor.Tag = option;
         // Rows are 26 pixels apart, starting at a top of 8, so the third option sits at 8 + 2 ×
         // 26 = 60. A check box shows its own caption across the row. Other editors get a separate
         // label at the left, 3 pixels lower to line up with the editor's text, and the editor
         // sits at x 260.
         if (editor is CheckBox)
            {
            editor.Location = new Point( 8, top );
            editor.Width = 380;
            }
         else
            {
            Label caption = new Label();
            caption.Text = option.Caption + ":";
            caption.AutoSize = true;
            caption.Location = new Point( 8, top + 3 );
            m_Editors.Controls.Add( caption );
            editor.Location = new Point( 260, top );
            editor.Width = 120;
            }
         editor.MouseEnter += new EventHandler( OnEditorMouseEnter );
         editor.MouseLeave += new EventHandler( OnEditorMouseLeave );
         m_Editors.Controls.Add( editor );
         top += 26;
         }
      }

   static Control CreateEditor( AnalysisOptionsComponent.OptionValue option )
      {
      // Booleans get a check box and integers a number box. Any other type is taken as an enum,
      // and Enum.GetValues throws if it is not one.
      Type type = option.ValueType;
      if (type == typeof(bool))
         {
         CheckBox box = new CheckBox();
         box.Text = option.Caption;
         box.Checked = option.Value is bool && (bool)option.Value;
         box.CheckedChanged += delegate { option.Value = box.Checked; };
         return box;
         }
      if (type == typeof(int))
         {
         NumericUpDown number = new NumericUpDown();
         number.Minimum = 0;
         number.Maximum = 10000;
         // Values outside 0 to 10000 are clamped for display, so 12000 shows as 10000 and -5 as 0.
         // The option keeps its own value until the box is changed.
         number.Value = option.Value is int ? Math.Min( 10000, Math.Max( 0, (int)option.Value ) ) : 0;
         number.ValueChanged += delegate { option.Value = (int)number.Value; };
         return number;
         }
      ComboBox list = new ComboBox();
      list.DropDownStyle = ComboBoxStyle.DropDownList;
      foreach (object item in Enum.GetValues( type ))
         {
         // GetValues lists a value once for each of its names (the enum has aliases): add it once.
         if (item.ToString() != "UseOptions" && !list.Items.Contains( item ))
            list.Items.Add( item );
         }
      list.SelectedItem = option.Value;
      list.SelectedIndexChanged += delegate { option.Value = list.SelectedItem; };
      return list;
      }

   void OnEditorMouseEnter( object sender, EventArgs e )
      {
      // Only editors get these handlers, so hovering a caption label shows no description.
      IOptionValue option = ((Control)sender).Tag as IOptionValue;
      m_Description.Text = ((AnalysisOptionsComponent.OptionValue)option).Description;
      if (OptionHotTracked != null)
         OptionHotTracked( this, new OptionHotTrackEventArgs( option ) );
      }

   void OnEditorMouseLeave( object sender, EventArgs e )
      {
      m_Description.Text = string.Empty;
      if (OptionHotTracked != null)
         OptionHotTracked( this, new OptionHotTrackEventArgs( null ) );
      }

   AnalysisOptionsComponent m_Controller;
   readonly Panel m_Editors = new Panel();
   readonly Label m_Description = new Label();
}
