/*
 * Provides a window that converts a Multichannel Systems .msrd data file into a .nex5 file. The
 * user picks or types both paths, and the browse handlers fill the text boxes. The Convert handler
 * checks the paths, then calls NexReaderMsrd.ConvertMcsFileToNex5 on the UI thread. While it runs,
 * the reader reports back through ProgressProcessor, which forwards each report to
 * MainForm.OnProgress. OnProgress moves the progress bar and records failures in the shared
 * _Success flag, which Convert resets before the call and reads after it.
 */
using System;
using System.IO;

using NexMcsReader;

namespace MsrdToNex5App
{
    public class MainForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _ConvertButton;
        private System.Windows.Forms.ProgressBar _ProgressBar;
        private System.Windows.Forms.TextBox _MsrdTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button _BrowseMSRDButton;
        private System.Windows.Forms.Button _Nex5BrowseButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox _Nex5TextBox;
        private System.Windows.Forms.Button _CloseButton;
        /// <summary>
        /// Cleared by OnProgress when an error is reported. Convert sets it back to true just
        /// before each conversion and shows the success message only if it is still true
        /// afterwards.
        /// </summary>
        private bool _Success = true;
        /// <summary>
        /// These two flags are true only until the first browse dialog of each kind opens, so only
        /// that first dialog is pointed at C:\.
        /// </summary>
        private bool _FirstMsrdFileDialog = true;
        private bool _FirstNex5FileDialog = true;
        public MainForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Receives progress reports from the converter. Values 0 through 100 move the bar, and 250
        /// marks an error whose text is shown in a message box. Any other value, such as 150 or -1,
        /// is ignored, so text appears only for errors.
        /// </summary>
        public void OnProgress(long percentDone, string text)
        {
            if (percentDone >= 0 && percentDone <= 100)
            {
                _ProgressBar.Value = (int)percentDone;
            }
            if (percentDone == 250) // error message
            {
                System.Windows.Forms.MessageBox.Show(text,
                  "MSRD to NEX5 Converter",
                  System.Windows.Forms.MessageBoxButtons.OK,
                  System.Windows.Forms.MessageBoxIcon.Stop);
                // Makes the Convert handler skip its success message once the conversion returns.
                _Success = false;
            }
        }

        private void _ConvertButton_Click(
          object sender, System.EventArgs e)
        {
            string msrdPath = _MsrdTextBox.Text;
            string nex5Path = _Nex5TextBox.Text;
            // The checks run in order: empty input path, then empty output path, then a missing
            // input file. Each one stops at the first problem before any reader is created.
            if (msrdPath == "")
            {
                System.Windows.Forms.MessageBox.Show(
                  "Please specify .MSRD data file to convert",
                  "MSRD to NEX5 Converter",
                  System.Windows.Forms.MessageBoxButtons.OK,
                  System.Windows.Forms.MessageBoxIcon.Stop);
                return;
            }
            if (nex5Path == "")
            {
                System.Windows.Forms.MessageBox.Show(
                  "Please specify .NEX5 file path",
                  "MSRD to NEX5 Converter",
                  System.Windows.Forms.MessageBoxButtons.OK,
                  System.Windows.Forms.MessageBoxIcon.Stop);
                return;
            }
            if (!File.Exists(msrdPath))
            {
                System.Windows.Forms.MessageBox.Show(
                  "Specified .MSRD data file does not exist",
                  "MSRD to NEX5 Converter",
                  System.Windows.Forms.MessageBoxButtons.OK,
                  System.Windows.Forms.MessageBoxIcon.Stop);
                return;
            }
            // The reader reports through a ProgressProcessor bound to this form, so its progress
            // and errors arrive in OnProgress.
            NexReaderMsrd nexMcsReader =
              new NexReaderMsrd(new ProgressProcessor(this), false);
            // The existing file is checked here as well as in the save dialog, because the path
            // may have been typed rather than chosen.
            if (File.Exists(nex5Path))
            {
                if (System.Windows.Forms.MessageBox.Show(
                  "Specified .nex5 exists. Do you want to overwrite the file?",
                  "MSRD to NEX5 Converter",
                  System.Windows.Forms.MessageBoxButtons.YesNo,
                  System.Windows.Forms.MessageBoxIcon.Question) ==
                    System.Windows.Forms.DialogResult.No)
                    return;
            }
            // Disables every control, Close included, so no path change or second conversion can
            // start while this synchronous call runs.
            foreach (System.Windows.Forms.Control item in Controls)
                item.Enabled = false;
            // Reset here so that an error from an earlier run does not suppress this run's success
            // message.
            _Success = true;
            nexMcsReader.ConvertMcsFileToNex5(
              msrdPath, nex5Path);
            // Clears the bar for the next run, whatever the last reported percent was.
            _ProgressBar.Value = 0;
            foreach (System.Windows.Forms.Control item in Controls)
                item.Enabled = true;
            if (_Success)
            {
                System.Windows.Forms.MessageBox.Show(
                  "File converted successfully",
                  "MSRD to NEX5 Converter",
                  System.Windows.Forms.MessageBoxButtons.OK,
                  System.Windows.Forms.MessageBoxIcon.Information);
            }
            return;
        }

        private void _BrowseMSRDButton_Click(
          object sender, System.EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dlg =
              new System.Windows.Forms.OpenFileDialog();
            if (_FirstMsrdFileDialog)
            {
                dlg.InitialDirectory = "C:\\";
                _FirstMsrdFileDialog = false;
            }
            dlg.RestoreDirectory = true;
            dlg.DefaultExt = "msrd";
            dlg.Filter = "MSRD files (*.msrd)|*.msrd|All files (*.*)|*.*";
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            _MsrdTextBox.Text = dlg.FileName;
            // Suggests an output path beside the input by swapping the extension; for example,
            // C:\data\run1.msrd becomes C:\data\run1.nex5. This replaces anything already in the
            // NEX5 box.
            if (File.Exists(_MsrdTextBox.Text))
            {
                _Nex5TextBox.Text =
                Path.ChangeExtension(_MsrdTextBox.Text, ".nex5");
            }
        }

        private void _NEX5BrowseButton_Click(
          object sender, System.EventArgs e)
        {
            System.Windows.Forms.SaveFileDialog dlg =
              new System.Windows.Forms.SaveFileDialog();
            if (_FirstNex5FileDialog)
            {
                dlg.InitialDirectory = "C:\\";
                _FirstNex5FileDialog = false;
            }
            dlg.RestoreDirectory = true;
            dlg.DefaultExt = "nex5";
            dlg.Filter = "NEX5 files (*.nex5)|*.nex5|All files (*.*)|*.*";
            // The dialog asks before replacing an existing file, and Convert asks again before
            // writing.
            dlg.OverwritePrompt = true;
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            _Nex5TextBox.Text = dlg.FileName;
        }

        private void _CloseButton_Click(
          object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._ConvertButton = new System.Windows.Forms.Button();
            this._ProgressBar = new System.Windows.Forms.ProgressBar();
            this._MsrdTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this._BrowseMSRDButton = new System.Windows.Forms.Button();
            this._Nex5BrowseButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this._Nex5TextBox = new System.Windows.Forms.TextBox();
            this._CloseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // _ConvertButton
            //
            this._ConvertButton.Anchor =
              System.Windows.Forms.AnchorStyles.None;
            this._ConvertButton.Location = new System.Drawing.Point(111, 458);
            this._ConvertButton.Name = "_ConvertButton";
            this._ConvertButton.Size = new System.Drawing.Size(710, 75);
            this._ConvertButton.TabIndex = 0;
            this._ConvertButton.Text =
              "Convert Multichannel Systems File to NEX5";
            this._ConvertButton.UseVisualStyleBackColor = true;
            this._ConvertButton.Click +=
              new System.EventHandler(this._ConvertButton_Click);
            //
            // _ProgressBar
            //
            this._ProgressBar.Anchor =
              System.Windows.Forms.AnchorStyles.None;
            this._ProgressBar.Location = new System.Drawing.Point(111, 560);
            this._ProgressBar.Name = "_ProgressBar";
            this._ProgressBar.Size = new System.Drawing.Size(1136, 49);
            this._ProgressBar.TabIndex = 1;
            //
            // _MsrdTextBox
            //
            this._MsrdTextBox.Anchor =
              System.Windows.Forms.AnchorStyles.None;
            this._MsrdTextBox.Location = new System.Drawing.Point(111, 125);
            this._MsrdTextBox.Name = "_MsrdTextBox";
            this._MsrdTextBox.Size = new System.Drawing.Size(1135, 38);
            this._MsrdTextBox.TabIndex = 2;
            //
            // label1
            //
            this.label1.Anchor =
              System.Windows.Forms.AnchorStyles.None;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(105, 73);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(295, 32);
            this.label1.TabIndex = 3;
            this.label1.Text = "MSRD File to Convert:";
            //
            // _BrowseMSRDButton
            //
            this._BrowseMSRDButton.Anchor =
              System.Windows.Forms.AnchorStyles.None;
            this._BrowseMSRDButton.Location = new System.Drawing.Point(1281, 125);
            this._BrowseMSRDButton.Name = "_BrowseMSRDButton";
            this._BrowseMSRDButton.Size = new System.Drawing.Size(211, 52);
            this._BrowseMSRDButton.TabIndex = 4;
            this._BrowseMSRDButton.Text = "Browse...";
            this._BrowseMSRDButton.UseVisualStyleBackColor = true;
            this._BrowseMSRDButton.Click +=
              new System.EventHandler(this._BrowseMSRDButton_Click);
            //
            // _Nex5BrowseButton
            //
            this._Nex5BrowseButton.Anchor =
              System.Windows.Forms.AnchorStyles.None;
            this._Nex5BrowseButton.Location = new System.Drawing.Point(1281, 299);
            this._Nex5BrowseButton.Name = "_Nex5BrowseButton";
            this._Nex5BrowseButton.Size = new System.Drawing.Size(211, 52);
            this._Nex5BrowseButton.TabIndex = 7;
            this._Nex5BrowseButton.Text = "Browse...";
            this._Nex5BrowseButton.UseVisualStyleBackColor = true;
            this._Nex5BrowseButton.Click +=
              new System.EventHandler(this._NEX5BrowseButton_Click);
            //
            // label2
            //
            this.label2.Anchor =
              System.Windows.Forms.AnchorStyles.None;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(105, 247);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(259, 32);
            this.label2.TabIndex = 6;
            this.label2.Text = "Save as NEX5 File:";
            //
            // _Nex5TextBox
            //
            this._Nex5TextBox.Anchor =
              System.Windows.Forms.AnchorStyles.None;
            this._Nex5TextBox.Location = new System.Drawing.Point(111, 299);
            this._Nex5TextBox.Name = "_Nex5TextBox";
            this._Nex5TextBox.Size = new System.Drawing.Size(1135, 38);
            this._Nex5TextBox.TabIndex = 5;
            //
            // _CloseButton
            //
            this._CloseButton.Location = new System.Drawing.Point(1281, 666);
            this._CloseButton.Name = "_CloseButton";
            this._CloseButton.Size = new System.Drawing.Size(211, 52);
            this._CloseButton.TabIndex = 8;
            this._CloseButton.Text = "Close";
            this._CloseButton.UseVisualStyleBackColor = true;
            this._CloseButton.Click +=
              new System.EventHandler(this._CloseButton_Click);
            //
            // MainForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 31F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1543, 749);
            this.Controls.Add(this._CloseButton);
            this.Controls.Add(this._Nex5BrowseButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._Nex5TextBox);
            this.Controls.Add(this._BrowseMSRDButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._MsrdTextBox);
            this.Controls.Add(this._ProgressBar);
            this.Controls.Add(this._ConvertButton);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MSRD to NEX5 Converter";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

    }

    /// <summary>
    /// Implements the reader's IReporting interface by passing every ReportProgress call unchanged
    /// to the form's OnProgress.
    /// </summary>
    internal class ProgressProcessor : NexFileCsharp.IReporting
    {
        public MainForm _MainForm;
        public ProgressProcessor(MainForm theForm)
        {
            _MainForm = theForm;
        }

        public void ReportProgress(long percentDone, string text)
        {
            _MainForm.OnProgress(percentDone, text);
        }

    }
}
