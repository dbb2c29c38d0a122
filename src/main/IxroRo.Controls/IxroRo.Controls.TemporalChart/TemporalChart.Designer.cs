namespace IxroRo.Controls {
    partial class TemporalChart {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // TemporalChart
            // 
            this.Font = new System.Drawing.Font("Tahoma", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);
            this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true); 
        }

        #endregion
    }
}
