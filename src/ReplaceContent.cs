/*
 * Shows a given string in a multiline text box that fills the window below an empty top panel; the
 * constructor builds the controls, then replaces the designer's placeholder text with that string.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ReplaceReflectorCode
{
	public class ReplaceContent:Form
	{
		#region Form designer code
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox textBox1;
		private System.ComponentModel.Container components = null;
		
		public ReplaceContent(string content)
		{
			InitializeComponent();
			// Must follow InitializeComponent, which creates textBox1 and sets its placeholder
			// text.
			textBox1.Text = content;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(592, 56);
			this.panel1.TabIndex = 0;
			// 
			// textBox1
			// 
			this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox1.Location = new System.Drawing.Point(0, 56);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(592, 206);
			this.textBox1.TabIndex = 1;
			this.textBox1.Text = "textBox1";
			// 
			// ReplaceContent
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(592, 262);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.panel1);
			this.Name = "ReplaceContent";
			this.Text = "ReplaceContent";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
