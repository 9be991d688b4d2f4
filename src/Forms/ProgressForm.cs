/*
 * Shows a borderless, screen-centred window with a header message, an optional second line and an
 * optional progress bar while the caller works. The header is fixed in the constructor and drawn
 * on load. The caller then calls _ShowAdditionalInfo repeatedly, which repaints and pumps messages
 * itself, so the window stays current during a long loop on the UI thread.
 */
using System;
using System.Windows.Forms;

namespace Ixsato.EVVETIA.Common4VLT.Forms
{
    /// <summary>
    /// Fortschrittsanzeige
    /// </summary>
    public class ProgressForm : Form
    {
        /// <summary>
        /// Read only once, on load, so changing it afterwards does not update the label.
        /// </summary>
        public string MessageHeader { get; set; }

        private System.ComponentModel.IContainer _components = null;
        private System.Windows.Forms.Label _labelInfo;
        private System.Windows.Forms.Label _labelAdditionalInfo;
        private ProgressBar _progressBar;

        /// <summary>
        /// Construktor 1
        /// </summary>
        public ProgressForm(string messageHeader, string appName = "-")
        {
            InitializeComponent();
            MessageHeader = messageHeader;
            Text = appName;
            Icon = UiResources.LocalizedResources.GetIcon();
        }

        private void Form_Load(object sender, System.EventArgs e)
        {
            _labelAdditionalInfo.Text = Utilities.ApplyLayout.CRLFSpace;
            _labelInfo.Text = MessageHeader;
            // Centres the header: with the form 452 pixels wide and a label 100 wide, Left becomes
            // 176.
            _labelInfo.Left = (Size.Width - _labelInfo.Width) / 2;
            _labelInfo.Top = (this.Height - _labelInfo.Height) / 2;
        }

        /// <summary>
        /// Bereitet die Additional-Info vor und blendet ggf. einen Progressbar ein.
        /// </summary>
        public void _ShowAdditionalInfo(string infoMessage, int total, int processed)
        {
            // Maps counts to a percentage. Any negative count hides the bar, and more processed
            // than total shows 100. Otherwise integer truncation applies, so 3 of 8 gives 37.
            if (total < 0 || processed < 0)
            {
                _ShowAdditionalInfo(infoMessage, -1);
            }
            else if (total < processed)
            {
                _ShowAdditionalInfo(infoMessage, 100);
            }
            else
            {
                _ShowAdditionalInfo(infoMessage, (int)(100.0 * processed / total));
            }
        }

        /// <summary>
        /// Bereitet die Additional-Info vor und blendet ggf. einen Progressbar ein.
        /// </summary>
        /// <param name="percent">-1 bedeutet "nichts anzeigen"</param>
        public void _ShowAdditionalInfo(string infoMessage, int percent = -1)
        {
            // A null or empty message leaves labels and bar as they were, and only the repaint
            // below runs.
            if (infoMessage != null && infoMessage.Length > 0)
            {
                _labelAdditionalInfo.Text = infoMessage;
                _labelAdditionalInfo.Left = (Size.Width - _labelAdditionalInfo.Width) / 2;
                // The second line sits two header heights below the header's top edge.
                _labelAdditionalInfo.Top = _labelInfo.Top + 2 * _labelInfo.Height;

                if (percent < 0)
                {
                    _progressBar.Visible = false;
                }
                else
                {
                    _progressBar.Visible = true;

                    // Maximum is set before clamping, so values above 100 become 100 and the
                    // assignment to Value stays in range.
                    _progressBar.Maximum = 100;
                    if (percent > _progressBar.Maximum)
                    {
                        percent = _progressBar.Maximum;
                    }
                    else if (percent < 0)
                    {
                        percent = 0;
                    }

                    _progressBar.Value = percent;
                }
            }
            Refresh();
            // Refresh repaints at once and DoEvents handles queued messages, which also lets user
            // input run handlers while the caller's work is paused here.
            Application.DoEvents();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (_components != null))
            {
                _components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._labelInfo = new System.Windows.Forms.Label();
            this._labelAdditionalInfo = new System.Windows.Forms.Label();
            this._progressBar = new ProgressBar();
            this.SuspendLayout();
            // 
            // labelInfo
            // 
            this._labelInfo.AutoSize = true;
            this._labelInfo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this._labelInfo.Location = new System.Drawing.Point(224, 56);
            this._labelInfo.Name = "labelInfo";
            this._labelInfo.Size = new System.Drawing.Size(19, 14);
            this._labelInfo.TabIndex = 1;
            this._labelInfo.Text = "  " + Utilities.ApplyLayout.CRLF + "  ";
            this._labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelAdditionalInfo
            // 
            this._labelAdditionalInfo.AutoSize = true;
            this._labelAdditionalInfo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this._labelAdditionalInfo.Location = new System.Drawing.Point(224, 86);
            this._labelAdditionalInfo.Name = "labelAdditionalInfo";
            this._labelAdditionalInfo.Size = new System.Drawing.Size(19, 14);
            this._labelAdditionalInfo.TabIndex = 2;
            this._labelAdditionalInfo.Text = "  " + Utilities.ApplyLayout.CRLF + "  ";
            this._labelAdditionalInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar
            // 
            this._progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._progressBar.Location = new System.Drawing.Point(0, 118);
            this._progressBar.Name = "progressBar";
            this._progressBar.Size = new System.Drawing.Size(452, 10);
            this._progressBar.TabIndex = 3;
            this._progressBar.Visible = false;
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(452, 128);
            this.Controls.Add(this._progressBar);
            this.Controls.Add(this._labelAdditionalInfo);
            this.Controls.Add(this._labelInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "IxsatoProgram";
            this.Load += new System.EventHandler(Form_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
