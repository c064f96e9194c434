/*
 * A text box that reports only real edits. It remembers the text when focus enters. On Enter or on
 * leaving, it raises TextEnter only if the text changed, then takes the new text as the baseline.
 * Escape restores the remembered text and raises TextCancel. With OnlyNumbers set, other
 * keystrokes are limited to digits, dot, comma, minus, space and backspace.
 */
using System;
using System.Windows.Forms;
namespace ZennetorWin.Editor
{
    public class ZennetorTextBox:TextBox
    {
        
        protected bool m_onlyNumbers;
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool OnlyNumbers
        {
            get { return m_onlyNumbers; }
            set { m_onlyNumbers = value; }
        }
        private string m_enterText;
        
        public event EventHandler TextEnter;
        public event EventHandler TextCancel;

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            
            switch (e.KeyChar)
            {
                case (char)Keys.Enter:
                   
                    // Marking Enter handled keeps the base TextBox from processing the character.
                    SendEnterEvent(e);

                    e.Handled = true;
                    break;
                case (char)Keys.Escape:

                    // The baseline is left as is, so a later leave finds no change and raises no
                    // TextEnter.
                    Text = m_enterText;
                    if (TextCancel != null) TextCancel(this, e);
                    e.Handled = true;

                    break;

                default:
                    if (m_onlyNumbers)
                    {
                        string allowedchars = "0123456789.,-";
                        if (!(allowedchars.Contains(e.KeyChar.ToString()) || e.KeyChar == (char)Keys.Back || e.KeyChar == ' '))
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                    base.OnKeyPress(e);
                    break;
            }
           
            
        }

        protected override void OnLeave(EventArgs e)
        {
            
           
            // Leaving by Tab or click commits like Enter; if Enter was already pressed, the
            // baseline matches and nothing is raised twice.
            SendEnterEvent(e); //Additional Check if User switches with tab and dont press enter
            base.OnLeave(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            m_enterText = Text;
            base.OnEnter(e);
        }
        private void SendEnterEvent(EventArgs e)
        {
            // Comparing with the baseline means unchanged text raises nothing, for example
            // pressing Enter twice fires only once.
            if (Text != m_enterText)
            {
                if (TextEnter != null) TextEnter(this, e);
                m_enterText = Text;
            }
        }
    }
}
