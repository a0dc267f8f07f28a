namespace TestConversionPDF2CADDYTIFF.UI.Controls
{
    partial class SplashControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblStatusText = new System.Windows.Forms.Label();
            this.loadingCircle = new NETCommon.UI.Controls.LoadingCircle();
            this.SuspendLayout();
            // 
            // lblStatusText
            // 
            this.lblStatusText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatusText.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblStatusText.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lblStatusText.Location = new System.Drawing.Point(0, 146);
            this.lblStatusText.Name = "lblStatusText";
            this.lblStatusText.Size = new System.Drawing.Size(272, 23);
            this.lblStatusText.TabIndex = 1;
            this.lblStatusText.Text = "<status text>";
            this.lblStatusText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // loadingCircle
            // 
            this.loadingCircle.Active = false;
            this.loadingCircle.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.loadingCircle.Color = System.Drawing.Color.DarkGray;
            this.loadingCircle.InnerCircleRadius = 8;
            this.loadingCircle.Location = new System.Drawing.Point(99, 97);
            this.loadingCircle.Name = "loadingCircle";
            this.loadingCircle.NumberSpoke = 10;
            this.loadingCircle.OuterCircleRadius = 10;
            this.loadingCircle.RotationSpeed = 100;
            this.loadingCircle.Size = new System.Drawing.Size(75, 42);
            this.loadingCircle.SpokeThickness = 4;
            this.loadingCircle.TabIndex = 0;
            this.loadingCircle.Text = "loadingCircle";
            // 
            // SplashControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblStatusText);
            this.Controls.Add(this.loadingCircle);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SplashControl";
            this.Size = new System.Drawing.Size(272, 251);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblStatusText;
        private NETCommon.UI.Controls.LoadingCircle loadingCircle;
    }
}
