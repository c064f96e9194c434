namespace ZennetorWin.Editor
{
    partial class DynobEditorWin
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.label1 = new System.Windows.Forms.Label();
            this.dynobTreeView = new System.Windows.Forms.TreeView();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.propertyTab = new System.Windows.Forms.TabPage();
            this.resetProperties = new System.Windows.Forms.Button();
            this.saveProperties = new System.Windows.Forms.Button();
            this.moduleTab = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.moduleParameterBox = new System.Windows.Forms.ListBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.modifierTab = new System.Windows.Forms.TabPage();
            this.trackEditorControl1 = new ZennetorWin.Editor.TrackEditorControl();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.modifierParameterBox = new System.Windows.Forms.ListBox();
            this.modifierBox = new System.Windows.Forms.ComboBox();
            this.triggerTab = new System.Windows.Forms.TabPage();
            this.refreshButton = new System.Windows.Forms.Button();
            this.saveModifierButton = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.propertyTab.SuspendLayout();
            this.moduleTab.SuspendLayout();
            this.modifierTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Dynob";
            // 
            // dynobTreeView
            // 
            this.dynobTreeView.Location = new System.Drawing.Point(13, 46);
            this.dynobTreeView.Name = "dynobTreeView";
            this.dynobTreeView.Size = new System.Drawing.Size(168, 619);
            this.dynobTreeView.TabIndex = 1;
            this.dynobTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.dynobTreeView_AfterSelect);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.propertyTab);
            this.tabControl1.Controls.Add(this.moduleTab);
            this.tabControl1.Controls.Add(this.modifierTab);
            this.tabControl1.Controls.Add(this.triggerTab);
            this.tabControl1.Location = new System.Drawing.Point(201, 29);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(615, 636);
            this.tabControl1.TabIndex = 2;
            // 
            // propertyTab
            // 
            this.propertyTab.Controls.Add(this.resetProperties);
            this.propertyTab.Controls.Add(this.saveProperties);
            this.propertyTab.Location = new System.Drawing.Point(4, 22);
            this.propertyTab.Name = "propertyTab";
            this.propertyTab.Padding = new System.Windows.Forms.Padding(3);
            this.propertyTab.Size = new System.Drawing.Size(607, 610);
            this.propertyTab.TabIndex = 0;
            this.propertyTab.Text = "Properties";
            this.propertyTab.UseVisualStyleBackColor = true;
            // 
            // resetProperties
            // 
            this.resetProperties.Location = new System.Drawing.Point(89, 581);
            this.resetProperties.Name = "resetProperties";
            this.resetProperties.Size = new System.Drawing.Size(75, 23);
            this.resetProperties.TabIndex = 1;
            this.resetProperties.Text = "Reset";
            this.resetProperties.UseVisualStyleBackColor = true;
            // 
            // saveProperties
            // 
            this.saveProperties.Location = new System.Drawing.Point(7, 581);
            this.saveProperties.Name = "saveProperties";
            this.saveProperties.Size = new System.Drawing.Size(75, 23);
            this.saveProperties.TabIndex = 0;
            this.saveProperties.Text = "Save";
            this.saveProperties.UseVisualStyleBackColor = true;
            this.saveProperties.Click += new System.EventHandler(this.saveProperties_Click);
            // 
            // moduleTab
            // 
            this.moduleTab.Controls.Add(this.label3);
            this.moduleTab.Controls.Add(this.label2);
            this.moduleTab.Controls.Add(this.moduleParameterBox);
            this.moduleTab.Controls.Add(this.comboBox1);
            this.moduleTab.Location = new System.Drawing.Point(4, 22);
            this.moduleTab.Name = "moduleTab";
            this.moduleTab.Padding = new System.Windows.Forms.Padding(3);
            this.moduleTab.Size = new System.Drawing.Size(607, 610);
            this.moduleTab.TabIndex = 1;
            this.moduleTab.Text = "Modules";
            this.moduleTab.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 61);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Parameter";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(42, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Module";
            // 
            // moduleParameterBox
            // 
            this.moduleParameterBox.FormattingEnabled = true;
            this.moduleParameterBox.Location = new System.Drawing.Point(7, 80);
            this.moduleParameterBox.Name = "moduleParameterBox";
            this.moduleParameterBox.Size = new System.Drawing.Size(197, 329);
            this.moduleParameterBox.TabIndex = 1;
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(7, 31);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(197, 21);
            this.comboBox1.TabIndex = 0;
            // 
            // modifierTab
            // 
            this.modifierTab.BackColor = System.Drawing.SystemColors.Control;
            this.modifierTab.Controls.Add(this.saveModifierButton);
            this.modifierTab.Controls.Add(this.trackEditorControl1);
            this.modifierTab.Controls.Add(this.label4);
            this.modifierTab.Controls.Add(this.label5);
            this.modifierTab.Controls.Add(this.modifierParameterBox);
            this.modifierTab.Controls.Add(this.modifierBox);
            this.modifierTab.Location = new System.Drawing.Point(4, 22);
            this.modifierTab.Name = "modifierTab";
            this.modifierTab.Padding = new System.Windows.Forms.Padding(3);
            this.modifierTab.Size = new System.Drawing.Size(607, 610);
            this.modifierTab.TabIndex = 2;
            this.modifierTab.Text = "Modifier";
            // 
            // trackEditorControl1
            // 
            this.trackEditorControl1.Location = new System.Drawing.Point(10, 132);
            this.trackEditorControl1.Name = "trackEditorControl1";
            this.trackEditorControl1.SelectedKey = null;
            this.trackEditorControl1.Size = new System.Drawing.Size(591, 211);
            this.trackEditorControl1.TabIndex = 8;
            this.trackEditorControl1.TrackHeight = 30;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 61);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(55, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Parameter";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(7, 12);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(44, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Modifier";
            // 
            // modifierParameterBox
            // 
            this.modifierParameterBox.FormattingEnabled = true;
            this.modifierParameterBox.Location = new System.Drawing.Point(7, 80);
            this.modifierParameterBox.Name = "modifierParameterBox";
            this.modifierParameterBox.Size = new System.Drawing.Size(197, 30);
            this.modifierParameterBox.TabIndex = 5;
            // 
            // modifierBox
            // 
            this.modifierBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.modifierBox.FormattingEnabled = true;
            this.modifierBox.Location = new System.Drawing.Point(7, 31);
            this.modifierBox.Name = "modifierBox";
            this.modifierBox.Size = new System.Drawing.Size(197, 21);
            this.modifierBox.TabIndex = 4;
            this.modifierBox.SelectedValueChanged += new System.EventHandler(this.modifierBox_SelectedValueChanged);
            // 
            // triggerTab
            // 
            this.triggerTab.Location = new System.Drawing.Point(4, 22);
            this.triggerTab.Name = "triggerTab";
            this.triggerTab.Padding = new System.Windows.Forms.Padding(3);
            this.triggerTab.Size = new System.Drawing.Size(607, 610);
            this.triggerTab.TabIndex = 3;
            this.triggerTab.Text = "Trigger";
            this.triggerTab.UseVisualStyleBackColor = true;
            // 
            // refreshButton
            // 
            this.refreshButton.Location = new System.Drawing.Point(12, 677);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(75, 23);
            this.refreshButton.TabIndex = 3;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // saveModifierButton
            // 
            this.saveModifierButton.Location = new System.Drawing.Point(246, 31);
            this.saveModifierButton.Name = "saveModifierButton";
            this.saveModifierButton.Size = new System.Drawing.Size(75, 23);
            this.saveModifierButton.TabIndex = 9;
            this.saveModifierButton.Text = "Save";
            this.saveModifierButton.UseVisualStyleBackColor = true;
            this.saveModifierButton.Click += new System.EventHandler(this.saveModifierButton_Click);
            // 
            // DynobEditorWin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(828, 712);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.dynobTreeView);
            this.Controls.Add(this.label1);
            this.Name = "DynobEditorWin";
            this.Text = "DynobEditorWin";
            this.tabControl1.ResumeLayout(false);
            this.propertyTab.ResumeLayout(false);
            this.moduleTab.ResumeLayout(false);
            this.moduleTab.PerformLayout();
            this.modifierTab.ResumeLayout(false);
            this.modifierTab.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TreeView dynobTreeView;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage propertyTab;
        private System.Windows.Forms.TabPage moduleTab;
        private System.Windows.Forms.TabPage modifierTab;
        private System.Windows.Forms.TabPage triggerTab;
        private System.Windows.Forms.Button resetProperties;
        private System.Windows.Forms.Button saveProperties;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox moduleParameterBox;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ListBox modifierParameterBox;
        private System.Windows.Forms.ComboBox modifierBox;
        private TrackEditorControl trackEditorControl1;
        private System.Windows.Forms.Button saveModifierButton;
    }
}
