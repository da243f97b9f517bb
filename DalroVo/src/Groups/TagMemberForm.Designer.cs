namespace SELVARIA.DalroVo.Groups
{
    partial class TagMemberForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagMemberForm));
            this.memberEditControl1 = new MemberEditControl();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonManageGroups = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.treeViewGroups = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // memberEditControl1
            // 
            this.memberEditControl1.Comments = "Place any comments here";
            this.memberEditControl1.DLID = "00000";
            this.memberEditControl1.FullName = "New Member";
            this.memberEditControl1.Location = new System.Drawing.Point(258, 5);
            this.memberEditControl1.Name = "memberEditControl1";
            this.memberEditControl1.Size = new System.Drawing.Size(248, 225);
            this.memberEditControl1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Please select group";
            // 
            // buttonManageGroups
            // 
            this.buttonManageGroups.Location = new System.Drawing.Point(12, 237);
            this.buttonManageGroups.Name = "buttonManageGroups";
            this.buttonManageGroups.Size = new System.Drawing.Size(113, 23);
            this.buttonManageGroups.TabIndex = 3;
            this.buttonManageGroups.Text = "Manage Groups";
            this.buttonManageGroups.UseVisualStyleBackColor = true;
            this.buttonManageGroups.Click += new System.EventHandler(this.buttonManageGroups_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(427, 237);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Close";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(346, 237);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(75, 23);
            this.buttonAdd.TabIndex = 5;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // treeViewGroups
            // 
            this.treeViewGroups.FullRowSelect = true;
            this.treeViewGroups.HideSelection = false;
            this.treeViewGroups.ImageIndex = 0;
            this.treeViewGroups.ImageList = this.imageList1;
            this.treeViewGroups.Location = new System.Drawing.Point(12, 28);
            this.treeViewGroups.Name = "treeViewGroups";
            this.treeViewGroups.SelectedImageIndex = 0;
            this.treeViewGroups.ShowRootLines = false;
            this.treeViewGroups.Size = new System.Drawing.Size(240, 199);
            this.treeViewGroups.TabIndex = 6;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "folder_close.png");
            // 
            // TagMemberForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(515, 272);
            this.Controls.Add(this.treeViewGroups);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonManageGroups);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.memberEditControl1);
            this.Name = "TagMemberForm";
            this.Text = "New Member";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private MemberEditControl memberEditControl1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonManageGroups;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.TreeView treeViewGroups;
        private System.Windows.Forms.ImageList imageList1;
    }
}
