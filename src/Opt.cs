/*
 * Provides a Revit command that opens a settings dialog, together with that dialog. Execute stores
 * the Revit application in the static rvtApp before showing OptForm modally, and the form's
 * constructor reads its version number, so the form relies on Execute having run first. The
 * constructor localizes captions, lists the language files found beside the assembly, checks two
 * licenses against key.lic and writes their status with session data to one text box, then fills
 * an info tab. Accept stores the chosen language in Command.Language and App.LangPath and writes
 * it to the defaults XML file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BimacadToolLic;

namespace MireVo
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for this command; it changes nothing in the
    /// model.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class Opt : IExternalCommand
    {
        /// <summary>
        /// Set by Execute and read by the OptForm constructor.
        /// </summary>
        public static Autodesk.Revit.ApplicationServices.Application rvtApp;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            rvtApp = commandData.Application.Application;
            // The form is disposed when the modal dialog closes; the command reports success
            // whatever the user chose.
            using (OptForm optForm = new OptForm())
                optForm.ShowDialog();
            return Result.Succeeded;
        }
    }

    public class OptForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.RichTextBox licTextBox;
        private System.Windows.Forms.Button optAcceptButton;
        private System.Windows.Forms.ComboBox comboBoxLang;
        private System.Windows.Forms.GroupBox groupBoxLang;
        private System.Windows.Forms.TabControl tabControlSettings;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.RichTextBox infoTextBox;
        private System.Windows.Forms.Label labelLang;
        private System.Windows.Forms.PictureBox pictureBox1;
 
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public OptForm()
        {
            InitializeComponent();
    
            // Throws if Opt.rvtApp has not been set by Execute.
            string revit_version = Opt.rvtApp.VersionNumber;
            string render_status = "Unknown";
            string lic_status = "";
            string subs_status = "";
            string service_status = "Unknown";

            #region Определяем язык

            this.Text = Lang.ReadINI(App.LangPath, "Dialog", "Titan - Settings");
            optAcceptButton.Text = Lang.ReadINI(App.LangPath, "Dialog", "Accept");
            groupBoxLang.Text = Lang.ReadINI(App.LangPath, "Dialog", "Language settings");
            labelLang.Text = Lang.ReadINI(App.LangPath, "Dialog", "*may need to restart Revit");
            
            tabPage1.Text = Lang.ReadINI(App.LangPath, "Dialog", "General");
            tabPage2.Text = Lang.ReadINI(App.LangPath, "License", "License");
            tabPage3.Text = Lang.ReadINI(App.LangPath, "Dialog", "Info");
#endregion

            #region Мониторим доступные lang файлы

            // создаем объект для обращения к файловой системе
            string _strCurrentPath = System.IO.Path.GetDirectoryName(
                    System.Reflection.Assembly.GetExecutingAssembly().Location);

            // Looks for language files in the folder of the executing assembly.
            DirectoryInfo di = new DirectoryInfo(_strCurrentPath);
            // получаем список языковых файлов Lang_*.ini

            List<string> lang_list = new List<string>();

            foreach (FileInfo file in di.GetFiles())
            {
                // Any file whose name contains "Lang_" counts, and Replace removes every
                // occurrence: "Lang_EN.ini" yields "EN", while "Lang_EN.ini.bak" yields "EN.bak".
                if (file.Name.Contains("Lang_"))
                {
                    string normName = file.Name.Replace("Lang_", "");
                    normName = normName.Replace(".ini", "");
                    lang_list.Add(normName);
                }
            }

            #endregion

            #region Добавляем доступные языки в combobox и читаем пользовательские настройки

            comboBoxLang.Items.Clear();

            // Set before the items are added, so the current language shows even when no matching
            // file exists.
            comboBoxLang.Text = Command.Language;

            foreach (string i in lang_list)
            {
                comboBoxLang.Items.Add(i);
            }

            #endregion

            #region Определяем лицензию

            // Both licenses read the same key.lic with the lower-cased user name; the first is
            // tied to the Revit version number, the second is not.
            License licence_rus = new License("TitanRvtPro" + revit_version, System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\key.lic", Environment.UserName.ToLower());
            License licence_rusall = new License("TitanRvtProAll", System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\key.lic", Environment.UserName.ToLower());

            // The version license wins; the subscription is consulted only when it fails, and its
            // date is shown.
            if (licence_rus.IsLicensed)
            {
                render_status = Lang.ReadINI(App.LangPath, "License", "License") + " " + revit_version;
            }
            else
            {
                if (licence_rusall.IsLicensed)
                {
                    render_status = Lang.ReadINI(App.LangPath, "License", "Subscription to") + " " + licence_rusall.LicenseDate.ToLongDateString();
                }
                else
                {
                    render_status = Lang.ReadINI(App.LangPath, "License", "License not found.");
                }
            }

            #endregion

            #region Отображаем информацию о текущей сессии

            // Each verbatim string holds a line break, so every item starts on its own line.
            service_status = @"
" + Lang.ReadINI(App.LangPath, "License", "Service Info:") + " " + @"
" + Lang.ReadINI(App.LangPath, "License", "Date:") + " " + System.DateTime.Now.ToLongDateString() + @"
" + Lang.ReadINI(App.LangPath, "License", "User Name:") + " " + Environment.UserDomainName.ToLower() + "\\" + Environment.UserName.ToLower() + @"
" + Lang.ReadINI(App.LangPath, "License", "Revit version:") + " " + revit_version + @"
" + Lang.ReadINI(App.LangPath, "License", "Titan version:") + " " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            lic_status = @"
" + Lang.ReadINI(App.LangPath, "License", "License:") + " ";
            // Appends each exception message followed by a space, then the license date.
            foreach (var item in licence_rus.ExceptionMessages)
            {
                lic_status += item;
                lic_status += " ";
            }
            lic_status += licence_rus.LicenseDate.ToLongDateString();
            // When the text contains this exact message-and-date phrase, the phrase is shown as a
            // single dash.
            if (lic_status.Contains("Неверный ключ 1 января 0001 г."))
                lic_status = lic_status.Replace("Неверный ключ 1 января 0001 г.", "-");

            subs_status = @"
" + Lang.ReadINI(App.LangPath, "License", "Subscription:") + " ";
            foreach (var item in licence_rusall.ExceptionMessages)
            {
                subs_status += item;
                subs_status += " ";
            }
            subs_status += licence_rusall.LicenseDate.ToLongDateString();

            // Order in the box: overall status, license line, subscription line, session
            // information.
            licTextBox.Text = Lang.ReadINI(App.LangPath, "License", "License status:") + " " + render_status + lic_status + subs_status + service_status;

            #endregion

            #region Инфо в третий таб

            string dev_text = "Petr Petrov";
            string dev_comp = "Example Studio Ltd";
            string video_text = "https://video.example/titan-overview";
            string mail1_text = "support@devstudio.example";
            string mail2_text = "https://devstudio.example/titan-for-revit";
            string mail3_text = "https://devstudio.example/dev-c-sharp";
            string mail4_text = "https://devstudio.example/bim-support";
            string mail5_text = "https://devstudio.example/content-for-revit";
            string mail6_text = "https://devstudio.example/revit-modelling";

            // With the RU language the contact texts are swapped for another set; the labels still
            // come from the language file.
            if (Command.Language == "RU")
            {
            dev_text = "Петров Пётр";
            dev_comp = "ООО Пример";
            video_text = "https://video.example/titan-overview";
            mail2_text = "https://academy.example/produkty/titan-dlya-autodesk-revit";
            mail3_text = "dev@devstudio.example";
            mail1_text = "support@academy.example";
            mail4_text = "https://academy.example/edu/";
            mail5_text = "https://academy.example/uslugi/razrabotka-semejstv";
            mail6_text = "https://academy.example/uslugi/bim-modelirovanie";
            }

            // Lines are joined with CRLF; RichTextBox detects URLs by default, so they become
            // links that raise LinkClicked.
            infoTextBox.Text =
                Lang.ReadINI(App.LangPath, "Dialog", "Copyright:")
                + " " + dev_comp
                + " & " + dev_text
                + "\r\n" + Lang.ReadINI(App.LangPath, "Dialog", "Creator:")
                + " " + dev_text
                + "\r\n" + Lang.ReadINI(App.LangPath, "Dialog", "Overview video:")
                + " " + video_text
                + "\r\n" + Lang.ReadINI(App.LangPath, "Dialog", "Feedback & support:")
                + " " + mail1_text
                + "\r\n" + Lang.ReadINI(App.LangPath, "Dialog", "Purchasing:")
                + " " + mail2_text
                + "\r\n" + Lang.ReadINI(App.LangPath, "Dialog", "Plugin development:")
                + " " + mail3_text
                 + "\r\n" + Lang.ReadINI(App.LangPath, "Dialog", "Trainings & BIM consulting:")
                + " " + mail4_text
                 + "\r\n" + Lang.ReadINI(App.LangPath, "Dialog", "Families & templates creation:")
                + " " + mail5_text
                + "\r\n" + Lang.ReadINI(App.LangPath, "Dialog", "BIM modelling:")
                + " " + mail6_text
                + "\r\nCreepton plugin: https://devstudio.example/creepton \r\nTelegram: https://t.me/example_channel";

            #endregion
        }

        private void optAcceptButton_Click(object sender, EventArgs e)
        {
            // The combo text is used as it stands, so a typed value is accepted too; the path
            // becomes Lang_<value>.ini beside the assembly.
            Command.Language = comboBoxLang.Text;
            App.LangPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Lang_" + Command.Language + ".ini";
            // Persists the choice so later sessions start with it.
            UsaveLanguageToXML(Command.Language);
            Close();
        }

        public static void UsaveLanguageToXML(string lang)
        {
            XDocument xdoc = XDocument.Load(Command.xmlDefaultsFilePath);
            // Takes the first titan/defaults/default element whose name attribute is "Language".
            XElement l = xdoc.Element("titan")?.Elements("defaults").Elements("default").FirstOrDefault(p => p.Attribute("name")?.Value == "Language");
            // Without such an element the file is not saved; without a value attribute it is saved
            // unchanged.
            if (l != null)
            {
                var laa = l.Attribute("value");
                if (laa != null) laa.Value = lang;
                xdoc.Save(Command.xmlDefaultsFilePath);
            }
        }

        private void infoTextBox_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // Hands the clicked link text to Process.Start, which opens it with its associated
            // program.
            System.Diagnostics.Process.Start(e.LinkText);
        }

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer-created components only on an explicit Dispose, not from the
            // finalizer.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptForm));
            this.licTextBox = new System.Windows.Forms.RichTextBox();
            this.optAcceptButton = new System.Windows.Forms.Button();
            this.comboBoxLang = new System.Windows.Forms.ComboBox();
            this.groupBoxLang = new System.Windows.Forms.GroupBox();
            this.labelLang = new System.Windows.Forms.Label();
            this.tabControlSettings = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.infoTextBox = new System.Windows.Forms.RichTextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupBoxLang.SuspendLayout();
            this.tabControlSettings.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // licTextBox
            // 
            this.licTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.licTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.licTextBox.Location = new System.Drawing.Point(3, 3);
            this.licTextBox.Name = "licTextBox";
            this.licTextBox.ReadOnly = true;
            this.licTextBox.Size = new System.Drawing.Size(396, 168);
            this.licTextBox.TabIndex = 1;
            this.licTextBox.Text = "";
            // 
            // optAcceptButton
            // 
            this.optAcceptButton.Location = new System.Drawing.Point(422, 205);
            this.optAcceptButton.Name = "optAcceptButton";
            this.optAcceptButton.Size = new System.Drawing.Size(200, 24);
            this.optAcceptButton.TabIndex = 1;
            this.optAcceptButton.Text = "Принять";
            this.optAcceptButton.UseVisualStyleBackColor = true;
            this.optAcceptButton.Click += new System.EventHandler(this.optAcceptButton_Click);
            // 
            // comboBoxLang
            // 
            this.comboBoxLang.FormattingEnabled = true;
            this.comboBoxLang.Location = new System.Drawing.Point(8, 19);
            this.comboBoxLang.Name = "comboBoxLang";
            this.comboBoxLang.Size = new System.Drawing.Size(200, 21);
            this.comboBoxLang.TabIndex = 3;
            // 
            // groupBoxLang
            // 
            this.groupBoxLang.Controls.Add(this.labelLang);
            this.groupBoxLang.Controls.Add(this.comboBoxLang);
            this.groupBoxLang.Location = new System.Drawing.Point(3, 3);
            this.groupBoxLang.Name = "groupBoxLang";
            this.groupBoxLang.Size = new System.Drawing.Size(396, 64);
            this.groupBoxLang.TabIndex = 4;
            this.groupBoxLang.TabStop = false;
            this.groupBoxLang.Text = "Языковые настройки";
            // 
            // labelLang
            // 
            this.labelLang.AutoSize = true;
            this.labelLang.Location = new System.Drawing.Point(6, 43);
            this.labelLang.Name = "labelLang";
            this.labelLang.Size = new System.Drawing.Size(213, 13);
            this.labelLang.TabIndex = 4;
            this.labelLang.Text = "*может потребоваться перезапуск Revit";
            // 
            // tabControlSettings
            // 
            this.tabControlSettings.Controls.Add(this.tabPage1);
            this.tabControlSettings.Controls.Add(this.tabPage2);
            this.tabControlSettings.Controls.Add(this.tabPage3);
            this.tabControlSettings.Location = new System.Drawing.Point(212, 3);
            this.tabControlSettings.Name = "tabControlSettings";
            this.tabControlSettings.Padding = new System.Drawing.Point(3, 3);
            this.tabControlSettings.SelectedIndex = 0;
            this.tabControlSettings.Size = new System.Drawing.Size(410, 200);
            this.tabControlSettings.TabIndex = 5;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBoxLang);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(402, 174);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Main";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.licTextBox);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(402, 174);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "License";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.infoTextBox);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(402, 174);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Info";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // infoTextBox
            // 
            this.infoTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.infoTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.infoTextBox.Location = new System.Drawing.Point(3, 3);
            this.infoTextBox.Name = "infoTextBox";
            this.infoTextBox.ReadOnly = true;
            this.infoTextBox.Size = new System.Drawing.Size(396, 168);
            this.infoTextBox.TabIndex = 2;
            this.infoTextBox.Text = "";
            this.infoTextBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.infoTextBox_LinkClicked);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.InitialImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.InitialImage")));
            this.pictureBox1.Location = new System.Drawing.Point(6, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(200, 200);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // OptForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 235);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.tabControlSettings);
            this.Controls.Add(this.optAcceptButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "OptForm";
            this.Text = "Настройки";
            this.groupBoxLang.ResumeLayout(false);
            this.groupBoxLang.PerformLayout();
            this.tabControlSettings.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
