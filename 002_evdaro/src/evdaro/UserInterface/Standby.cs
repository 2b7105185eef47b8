/*
 * A borderless white form that shows a picture with a caption passed in as name. In full-screen
 * mode it is maximised and any key release closes it. On load it attaches one Click handler to the
 * form and, recursively, to every nested control, so a click anywhere closes it.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

#endregion


namespace evdaro.UserInterface
{
    public class Standby : System.Windows.Forms.Form
    {
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.ComponentModel.IContainer components;
        private Label label1;
        
        /// <summary>
        /// Without fullscreen the form keeps its designed size and no key handler is attached, so
        /// only a click closes it.
        /// </summary>
        public Standby(string name,bool fullscreen)
        {
            InitializeComponent();
            this.label1.Text = name;
            if (fullscreen)
            {
                this.WindowState = FormWindowState.Maximized;
                this.KeyUp += new KeyEventHandler(Standby_KeyUp);
            }
       }

        void Standby_KeyUp(object sender, KeyEventArgs e)
        {
            Close();
        }

        private void StandbyMenu_Load(object sender, System.EventArgs e)
        {
            Subscribe(this);  
        }
        // subscribe to all Controls
        private void Subscribe(Control ctrl)
        { 
            // Each control gets the handler before its children; only controls that exist at load
            // time are covered.
            ctrl.Click += new System.EventHandler(this.StandbyMenu_Click);
            foreach (Control controlInContainer in ctrl.Controls){
                Subscribe(controlInContainer);
            }
        }
        private void StandbyMenu_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Disposes the designer's component container only when disposing explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = evdaro.Properties.Resources.dtd;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(912, 464);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 384);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(896, 39);
            this.label1.TabIndex = 1;
            this.label1.Text = "label1";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // StandbyMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(903, 431);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "StandbyMenu";
            this.Load += new System.EventHandler(this.StandbyMenu_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
    
    }
}
