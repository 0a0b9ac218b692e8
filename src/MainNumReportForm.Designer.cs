namespace MireVo
{
    partial class MainNumReportForm
    {
        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainNumReportForm));
            this.dataGridViewReport = new System.Windows.Forms.DataGridView();
            this.RepColumn1 = new System.Windows.Forms.DataGridViewButtonColumn();
            this.RepColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RepColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabControlNumRep = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.buttonMarkAll = new System.Windows.Forms.Button();
            this.dataGridViewErr = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewButtonColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewReport)).BeginInit();
            this.tabControlNumRep.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewErr)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewReport
            // 
            this.dataGridViewReport.AllowUserToAddRows = false;
            this.dataGridViewReport.AllowUserToDeleteRows = false;
            this.dataGridViewReport.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridViewReport.CausesValidation = false;
            this.dataGridViewReport.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewReport.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.RepColumn1,
            this.RepColumn2,
            this.RepColumn3});
            this.dataGridViewReport.Dock = System.Windows.Forms.DockStyle.Top;
            this.dataGridViewReport.Location = new System.Drawing.Point(3, 3);
            this.dataGridViewReport.Name = "dataGridViewReport";
            this.dataGridViewReport.RowHeadersVisible = false;
            this.dataGridViewReport.Size = new System.Drawing.Size(650, 305);
            this.dataGridViewReport.TabIndex = 0;
            this.dataGridViewReport.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewReport_CellContentClick);
            // 
            // RepColumn1
            // 
            this.RepColumn1.HeaderText = "Марка КМ";
            this.RepColumn1.Name = "RepColumn1";
            // 
            // RepColumn2
            // 
            this.RepColumn2.HeaderText = "Группа конструкций";
            this.RepColumn2.Name = "RepColumn2";
            this.RepColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.RepColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.RepColumn2.Width = 170;
            // 
            // RepColumn3
            // 
            this.RepColumn3.HeaderText = "Название семейства";
            this.RepColumn3.Name = "RepColumn3";
            this.RepColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.RepColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.RepColumn3.Width = 200;
            // 
            // tabControlNumRep
            // 
            this.tabControlNumRep.Controls.Add(this.tabPage1);
            this.tabControlNumRep.Controls.Add(this.tabPage2);
            this.tabControlNumRep.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlNumRep.Location = new System.Drawing.Point(0, 0);
            this.tabControlNumRep.Name = "tabControlNumRep";
            this.tabControlNumRep.SelectedIndex = 0;
            this.tabControlNumRep.Size = new System.Drawing.Size(664, 361);
            this.tabControlNumRep.TabIndex = 1;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.dataGridViewReport);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(656, 335);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Нумерация";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.buttonMarkAll);
            this.tabPage2.Controls.Add(this.dataGridViewErr);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(656, 335);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Группа не задана";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // buttonMarkAll
            // 
            this.buttonMarkAll.Location = new System.Drawing.Point(3, 312);
            this.buttonMarkAll.Name = "buttonMarkAll";
            this.buttonMarkAll.Size = new System.Drawing.Size(102, 23);
            this.buttonMarkAll.TabIndex = 3;
            this.buttonMarkAll.Text = "Подсветить все";
            this.buttonMarkAll.UseVisualStyleBackColor = true;
            this.buttonMarkAll.Click += new System.EventHandler(this.buttonMarkAll_Click);
            // 
            // dataGridViewErr
            // 
            this.dataGridViewErr.AllowUserToAddRows = false;
            this.dataGridViewErr.AllowUserToDeleteRows = false;
            this.dataGridViewErr.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridViewErr.CausesValidation = false;
            this.dataGridViewErr.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewErr.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
            this.dataGridViewErr.Dock = System.Windows.Forms.DockStyle.Top;
            this.dataGridViewErr.Location = new System.Drawing.Point(3, 3);
            this.dataGridViewErr.Name = "dataGridViewErr";
            this.dataGridViewErr.RowHeadersVisible = false;
            this.dataGridViewErr.Size = new System.Drawing.Size(650, 305);
            this.dataGridViewErr.TabIndex = 0;
            this.dataGridViewErr.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewErr_CellContentClick);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "ID";
            this.Column1.Name = "Column1";
            this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column1.Width = 320;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Наименование";
            this.Column2.Name = "Column2";
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column3.HeaderText = "Тип элемента";
            this.Column3.Name = "Column3";
            // 
            // Column4
            // 
            this.Column4.HeaderText = "Причина";
            this.Column4.Name = "Column4";
            this.Column4.Width = 110;
            // 
            // MainNumReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(664, 361);
            this.Controls.Add(this.tabControlNumRep);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainNumReportForm";
            this.Text = "Отчет о нумерации";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewReport)).EndInit();
            this.tabControlNumRep.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewErr)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridViewReport;
        private System.Windows.Forms.DataGridViewButtonColumn RepColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn RepColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn RepColumn3;
        private System.Windows.Forms.TabControl tabControlNumRep;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.DataGridView dataGridViewErr;
        private System.Windows.Forms.Button buttonMarkAll;
        private System.Windows.Forms.DataGridViewButtonColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
    }
}
