/*
 * Shows any device database named in a text box as a grid, with one row per record and one column
 * per field ID. On Open, the click handler reads every record inside one RAPI session. It gathers
 * each record's name/value pairs as a row in a NamedTable and collects the union of field IDs in a
 * header row. It then rebuilds the grid's columns and fills the cells.
 */
using System;
using System.Windows.Forms;

namespace CoreSync
{
    public class frmMain : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtDBName;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.DataGridView dgvRecords;
        private System.ComponentModel.Container components;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new frmMain());
        }

        public frmMain()
        {
            // If InitializeComponent throws, this flag stays false and the half-built form is
            // disposed before the exception leaves the constructor.
            bool bInitSuccess = false;
            try
            {
                // Required for Windows Form Designer support
                InitializeComponent();
                bInitSuccess = true;
            }
            finally
            {
                if (!bInitSuccess)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            if (components != null)
                components.Dispose();
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtDBName = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.dgvRecords = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRecords)).BeginInit();
            this.SuspendLayout();

            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(14, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Database name:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtDBName
            // 
            this.txtDBName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDBName.Location = new System.Drawing.Point(123, 9);
            this.txtDBName.Name = "txtDBName";
            this.txtDBName.Size = new System.Drawing.Size(346, 20);
            this.txtDBName.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(475, 8);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(64, 20);
            this.button1.TabIndex = 4;
            this.button1.Text = "Open";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // dgvRecords
            // 
            this.dgvRecords.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvRecords.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvRecords.Location = new System.Drawing.Point(12, 35);
            this.dgvRecords.Name = "dgvRecords";
            this.dgvRecords.Size = new System.Drawing.Size(527, 329);
            this.dgvRecords.TabIndex = 5;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(551, 376);
            this.Controls.Add(this.dgvRecords);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.txtDBName);
            this.Controls.Add(this.label1);
            this.Name = "frmMain";
            this.Text = "CoreSync: ObjectStore Explorer";
            ((System.ComponentModel.ISupportInitialize)(this.dgvRecords)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            // Init and UnInit bracket the whole load, so RAPI is held for the entire read and released
            // even when the load throws.
            ObjectStore.Init();
            try
            {
                Database pDatabase = ObjectStore.getDatabase(txtDBName.Text);

                NamedTable columns = new NamedTable();
                NamedRow rowHeader = new NamedRow();
                // Records are read by position from 0 up to the count, and the count is fetched
                // again on each pass.
                for (int i = 0; i < pDatabase.getRecordCount(); i++)
                {
                    Record pRecord = pDatabase.getRecord(i);
                    String sOID = Convert.ToString(pRecord.getOID());
                    int iFields = pRecord.getFieldCount();

                    NamedRow row = columns.newRow();

                    row.addItem("OID", sOID);
                    // rowHeader collects each name once, in first-seen order, so its names become
                    // the column list. OID is added first, so it is the first column whenever any
                    // record exists.
                    rowHeader.addItem("OID", sOID);

                    for (int ix = 0; ix < iFields; ix++)
                    {
                        Field oField = pRecord.getField(ix);

                        int fID = oField.getID();

                        rowHeader.addItem(Convert.ToString(fID), Convert.ToString(oField.getValue()));
                        // A field ID repeated within one record keeps only its first value, since
                        // addItem ignores repeats.
                        row.addItem(Convert.ToString(fID), Convert.ToString(oField.getValue()));
                    }
                }

                dgvRecords.Rows.Clear();
                // Rows are cleared before columns, so the grid is empty before the new columns are
                // set.
                dgvRecords.Columns.Clear();

                for (int ix = 0; ix < rowHeader.getValuesCount(); ix++)
                {
                    dgvRecords.Columns.Add(rowHeader.getValueName(ix), rowHeader.getValueName(ix));
                }

                // All rows are created in one call, so grid row i matches record i.
                // Rows.Add refuses a count of 0, so an empty database adds none.
                if (columns.getRowCount() > 0)
                    dgvRecords.Rows.Add(columns.getRowCount());

                for (int i = 0; i < columns.getRowCount(); i++)
                {
                    NamedRow row = columns.getRow(i);
                    for (int ix = 0; ix < rowHeader.getValuesCount(); ix++)
                    {
                        // A record that lacks a column's field gets an empty cell. For example,
                        // records holding IDs {1,2} and {2,3} give columns OID,1,2,3, and the
                        // second record's cell under 1 is empty.
                        dgvRecords.Rows[i].Cells[ix].Value = row.getValue(rowHeader.getValueName(ix));
                    }
                }
            }
            finally
            {
                ObjectStore.UnInit();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The finally block makes the base disposal run even when disposing the components
            // throws.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
