/*
 * Builds the add-in's ribbon when Revit starts. OnStartup first makes sure the defaults XML can be
 * loaded or repaired. It then fixes the interface language, which sets the static LangPath that
 * the commands read their prompts from. Two licenses are checked to choose the panel captions, the
 * tab and its six panels are found or created, and one push button is added per command class.
 * Each button is built by UcreateButton from a resource image and localized texts. OnShutdown does
 * nothing.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using BimacadToolLic;
using MireVo.Properties;

namespace MireVo
{
    /// <summary>
    /// Revit calls OnStartup when it starts and OnShutdown when it closes. The only state kept
    /// between calls is the static LangPath.
    /// </summary>
    class App : IExternalApplication
    {
        /// <summary>
        /// The same tab name is used to create the tab and to look up the panels already on it.
        /// </summary>
        private const string ribbonTabName = "Titan";
        /// <summary>
        /// Assigned only in OnStartup. Every Lang.ReadINI call in the commands passes this path,
        /// and it stays null until OnStartup reaches the language step.
        /// </summary>
        public static string LangPath; // переменная ссылающаяся на файл языка интерфейса

        /// <summary>
        /// Returns Failed before any ribbon item is created when the defaults XML can neither be
        /// loaded nor repaired.
        /// </summary>
        public Result OnStartup(UIControlledApplication revitApp)
        {
            // The repair is attempted only after loading fails. Only when the repair also fails is
            // the failure logged and startup aborted.
            if (Command.MgetDefaultsXML() == false)
            {
                if (Command.RepairDefaultsXML() == false)
                {
                    Log.WriteLog("Can't repair Defaults XML.");
                    return Result.Failed;
                }
            }

            #region language settings
            // A stored language code selects the file Lang_<code>.ini beside the add-in assembly.
            // For example, "EN" gives <assembly folder>\Lang_EN.ini.
            if (Command.Language != "")
            {
                LangPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Lang_" + Command.Language + ".ini";
            }
            else
            {
                // With no stored code, the Revit UI language decides: Russian gives RU, every
                // other language gives EN. The choice is then saved to the XML, so later starts
                // take the branch above.
                Autodesk.Revit.ApplicationServices.LanguageType lt = revitApp.ControlledApplication.Language;

                if (lt == Autodesk.Revit.ApplicationServices.LanguageType.Russian)
                {
                    LangPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Lang_RU.ini";
                    Command.Language = "RU";
                    OptForm.UsaveLanguageToXML("RU");
                }
                else
                {
                    LangPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Lang_EN.ini";
                    Command.Language = "EN";
                    OptForm.UsaveLanguageToXML("EN");
                }
            }
            #endregion

            String version;

            // The Revit version number becomes part of the first license id, so l1 is specific to
            // that version while l2 uses a fixed id. Both are read from key.lic beside the
            // assembly and tied to the lower-cased Windows user name.
            version = revitApp.ControlledApplication.VersionNumber;
            License l1 = new License("TitanRvtPro" + version, @System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\key.lic", Environment.UserName.ToLower());
            License l2 = new License("TitanRvtProAll", @System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\key.lic", Environment.UserName.ToLower());

            #region Наименования всех кнопок и вкладок панелей лентового интерфейса
            // These captions are both the panel titles shown to the user and the names used below
            // to find panels that already exist.
            string sRibbonPanelNum = Lang.ReadINI(LangPath, "Ribbon", "Numbering");
            string sRibbonPanelMrk = Lang.ReadINI(LangPath, "Ribbon", "Marking");
            string sRibbonPanelInd = Lang.ReadINI(LangPath, "Ribbon", "Indication");
            string sRibbonPanelCon = Lang.ReadINI(LangPath, "Ribbon", "Connections");
            string sRibbonPanelBeam = Lang.ReadINI(LangPath, "Ribbon", "Structural element - Beam");
            string sRibbonPanelOpt = Lang.ReadINI(LangPath, "Ribbon", "Options");

            // Only when neither license is valid do three panels switch to their "(PRO)" captions.
            // The numbering, connection and beam panels are therefore named differently for
            // licensed and unlicensed users.
            if (l1.IsLicensed == false && l2.IsLicensed == false)
            {
                sRibbonPanelNum = Lang.ReadINI(LangPath, "Ribbon", "Numbering (PRO)");
                sRibbonPanelCon = Lang.ReadINI(LangPath, "Ribbon", "Connections (PRO)");
                sRibbonPanelBeam = Lang.ReadINI(LangPath, "Ribbon", "Structural element - Beam (PRO)");
            }
            #endregion

            #region Создание новой вкладки
            // CreateRibbonTab throws when a tab with this name already exists. The exception is
            // swallowed so that the existing tab is used instead.
            try
            {
                revitApp.CreateRibbonTab(ribbonTabName);
            }
            catch
            {
            }
            #endregion

            #region Создание новых вкладок командной панели
            RibbonPanel ribbonPanelNum = null;
            RibbonPanel ribbonPanelMrk = null;
            RibbonPanel ribbonPanelInd = null;
            RibbonPanel ribbonPanelCon = null;
            RibbonPanel ribbonPanelBeam = null;
            RibbonPanel ribbonPanelOpt = null;
            // Lists the panels already on the tab. These are compared by name with the captions
            // computed above.
            List<RibbonPanel> panelsCol = revitApp.GetRibbonPanels(ribbonTabName);

            // Every existing panel of the tab is matched; only the panels not found are created
            // below.
            foreach (RibbonPanel r in panelsCol)
            {
                // A panel is reused only when its name equals one of the captions exactly, so a
                // panel created under a different language or license state does not match.
                if (r.Name == sRibbonPanelNum)
                {
                    ribbonPanelNum = r;
                }
                else if (r.Name == sRibbonPanelMrk)
                {
                    ribbonPanelMrk = r;
                }
                else if (r.Name == sRibbonPanelInd)
                {
                    ribbonPanelInd = r;
                }
                else if (r.Name == sRibbonPanelCon)
                {
                    ribbonPanelCon = r;
                }
                else if (r.Name == sRibbonPanelBeam)
                {
                    ribbonPanelBeam = r;
                }
                else if (r.Name == sRibbonPanelOpt)
                {
                    ribbonPanelOpt = r;
                }
            }



            // Each panel not matched above is created with its computed caption.
            if (ribbonPanelNum == null)
                ribbonPanelNum = revitApp.CreateRibbonPanel(ribbonTabName, sRibbonPanelNum);

            if (ribbonPanelMrk == null)
                ribbonPanelMrk = revitApp.CreateRibbonPanel(ribbonTabName, sRibbonPanelMrk);

            if (ribbonPanelInd == null)
                ribbonPanelInd = revitApp.CreateRibbonPanel(ribbonTabName, sRibbonPanelInd);

            if (ribbonPanelCon == null)
                ribbonPanelCon = revitApp.CreateRibbonPanel(ribbonTabName, sRibbonPanelCon);

            if (ribbonPanelBeam == null)
                ribbonPanelBeam = revitApp.CreateRibbonPanel(ribbonTabName, sRibbonPanelBeam);

            if (ribbonPanelOpt == null)
                ribbonPanelOpt = revitApp.CreateRibbonPanel(ribbonTabName, sRibbonPanelOpt);
            #endregion

            #region Создание кнопок командной панели
            // Arguments to UcreateButton, in order: internal button name, caption, full name of
            // the command class to run, image, tooltip and long description. A "\n" in a caption
            // splits the button text over two lines. The class name must match a command class in
            // this assembly.
            PushButtonData pushButtonDataNumRm = UcreateButton("Remove Numbering", Lang.ReadINI(LangPath, "Ribbon", "Remove numbering"), "MireVo.RemNumCommand", Resources.NumRemTitan, Lang.ReadINI(LangPath, "Ribbon", "Remove numbering parameters"), Lang.ReadINI(LangPath, "Ribbon", "Remove numbering parameters"));
            PushButtonData pushButtonDataNum = UcreateButton("Numerator Settings", Lang.ReadINI(LangPath, "Ribbon", "Numbering"), "MireVo.NumCommand", Resources.NumTitan, Lang.ReadINI(LangPath, "Ribbon", "Numbering, plates and beams parameters settings"), Lang.ReadINI(LangPath, "Ribbon", "Numbering, plates and beams parameters settings and assignment"));
            PushButtonData pushButtonDataMrkWld = UcreateButton("Check Connection", Lang.ReadINI(LangPath, "Ribbon", "Connected") + "\n" + Lang.ReadINI(LangPath, "Ribbon", "elements"), "MireVo.ConWeld", Resources.ConnectMark, Lang.ReadINI(LangPath, "Ribbon", "Which objects are connected by this connection"), Lang.ReadINI(LangPath, "Ribbon", "Marks objects connected by this connection"));
            PushButtonData pushButtonDataMrkAsmb = UcreateButton("Check Assembly", Lang.ReadINI(LangPath, "Ribbon", "Highlight assembly"), "MireVo.ConAsmbl", Resources.AssemblyMark, Lang.ReadINI(LangPath, "Ribbon", "Show all elements included in the assembly"), Lang.ReadINI(LangPath, "Ribbon", "Highlights all elements based on a shop weld connection"));
            PushButtonData pushButtonDataMrkUnmrk = UcreateButton("Unmark", Lang.ReadINI(LangPath, "Ribbon", "Clear highlight"), "MireVo.ConUnmark", Resources.TitanUnmark, Lang.ReadINI(LangPath, "Ribbon", "Clear all elements highlight"), Lang.ReadINI(LangPath, "Ribbon", "Clear all marked elements highlight"));
            PushButtonData pushButtonDataMrkPrf = UcreateButton("Secmark", Lang.ReadINI(LangPath, "Ribbon", "Sections by colors"), "MireVo.SecMark", Resources.SectionsMark, Lang.ReadINI(LangPath, "Ribbon", "Sort sections by colors"), Lang.ReadINI(LangPath, "Ribbon", "Colorize sections depending on section type"));
            PushButtonData pushButtonDataMrkGrps = UcreateButton("Groupcons", Lang.ReadINI(LangPath, "Ribbon", "Group of structures") + "\n" + Lang.ReadINI(LangPath, "Ribbon", "by colors"), "MireVo.GroupConsMark", Resources.GroupsMark, Lang.ReadINI(LangPath, "Ribbon", "Sort group of structures by colors"), Lang.ReadINI(LangPath, "Ribbon", "Sort sections by colors depending on group of sructures"));
            PushButtonData pushButtonDataConAdd = UcreateButton("AddElToBltCon", Lang.ReadINI(LangPath, "Ribbon", "Add element") + "\n" + Lang.ReadINI(LangPath, "Ribbon", "to connection"), "MireVo.AddElToBltCon", Resources.AddToConnect, Lang.ReadINI(LangPath, "Ribbon", "Add element to bolt or weld connection"), Lang.ReadINI(LangPath, "Ribbon", "Add plate or beam to bolt or weld connection"));
            PushButtonData pushButtonDataConRem = UcreateButton("RemElToBltCon", Lang.ReadINI(LangPath, "Ribbon", "Remove element") + "\n" + Lang.ReadINI(LangPath, "Ribbon", "from connection"), "MireVo.RemElFrmBltCon", Resources.RemToConnect, Lang.ReadINI(LangPath, "Ribbon", "Remove element from bolt or weld connection"), Lang.ReadINI(LangPath, "Ribbon", "Remove plate or beam from bolt or weld connection"));
            PushButtonData pushButtonDataBeam = UcreateButton("StrElToBeam", Lang.ReadINI(LangPath, "Ribbon", "Convert structural") + "\n" + Lang.ReadINI(LangPath, "Ribbon", "element to beam"), "MireVo.StrElToBeam", Resources.RvtBeamToAs, Lang.ReadINI(LangPath, "Ribbon", "Convert Revit structural element to Advance Steel beam"), Lang.ReadINI(LangPath, "Ribbon", "Convert Revit structural element to Advance Steel beam adding fabrication information"));
            PushButtonData pushButtonDataOpt = UcreateButton("Opt", Lang.ReadINI(LangPath, "Ribbon", "Settings"), "MireVo.Opt", Resources.Opt, Lang.ReadINI(LangPath, "Ribbon", "Language settings and license information"), Lang.ReadINI(LangPath, "Ribbon", "Language settings and license information"));
            #endregion

            // AddItem returns a RibbonItem, which is cast to PushButton. Buttons appear in each
            // panel in the order they are added here.
            PushButton pushButtonNumRm = ribbonPanelNum.AddItem(pushButtonDataNumRm) as PushButton;
            PushButton pushButtonNum = ribbonPanelNum.AddItem(pushButtonDataNum) as PushButton;
            PushButton pushButtonMrkWld = ribbonPanelMrk.AddItem(pushButtonDataMrkWld) as PushButton;
            PushButton pushButtonMrkAsmb = ribbonPanelMrk.AddItem(pushButtonDataMrkAsmb) as PushButton;
            PushButton pushButtonMrkUnmrk = ribbonPanelMrk.AddItem(pushButtonDataMrkUnmrk) as PushButton;
            PushButton pushButtonMrkPrf = ribbonPanelInd.AddItem(pushButtonDataMrkPrf) as PushButton;
            PushButton pushButtonMrkGrps = ribbonPanelInd.AddItem(pushButtonDataMrkGrps) as PushButton;
            PushButton pushButtonConAdd = ribbonPanelCon.AddItem(pushButtonDataConAdd) as PushButton;
            PushButton pushButtonConRem = ribbonPanelCon.AddItem(pushButtonDataConRem) as PushButton;
            PushButton pushButtonBeam = ribbonPanelBeam.AddItem(pushButtonDataBeam) as PushButton;
            PushButton pushButtonOpt = ribbonPanelOpt.AddItem(pushButtonDataOpt) as PushButton;

            // Each button is explicitly switched on. The license state changes only the panel
            // captions; the commands check the license themselves when run.
            pushButtonNumRm.Enabled = true;
            pushButtonNum.Enabled = true;
            pushButtonMrkWld.Enabled = true;
            pushButtonMrkAsmb.Enabled = true;
            pushButtonMrkUnmrk.Enabled = true;
            pushButtonMrkPrf.Enabled = true;
            pushButtonMrkGrps.Enabled = true;
            pushButtonConAdd.Enabled = true;
            pushButtonConRem.Enabled = true;
            pushButtonBeam.Enabled = true;
            pushButtonOpt.Enabled = true;

            return Result.Succeeded;
        }

        /// <summary>
        /// Explicit interface implementation; nothing is released on shutdown.
        /// </summary>
        Result IExternalApplication.OnShutdown(UIControlledApplication revitApp)
        {
            return Result.Succeeded;
        }

        //Создать кнопку
        private PushButtonData UcreateButton(string name, string text, string className, System.Drawing.Image img, string sDecsr, string lDescr)
        {

            // Converts the System.Drawing image into the WPF BitmapImage that PushButtonData
            // needs, by encoding it as PNG in a memory stream and decoding it back.
            System.Windows.Media.Imaging.BitmapImage imBi = new System.Windows.Media.Imaging.BitmapImage();
            using (MemoryStream strm = new MemoryStream())
            {
                // Save leaves the stream position at the end, so the position must be reset to 0
                // before decoding or the decoder reads nothing.
                img.Save(strm, System.Drawing.Imaging.ImageFormat.Png);
                strm.Position = 0;
                imBi.BeginInit();
                // OnLoad makes EndInit decode the whole stream at once. Because of this, the
                // stream can be disposed when the using block ends without losing the image.
                imBi.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                imBi.UriSource = null;
                imBi.StreamSource = strm;
                imBi.EndInit();
            }
            // The button runs className from this same assembly. One bitmap serves as both the
            // small and the large image.
            return new PushButtonData(name, text, Assembly.GetExecutingAssembly().Location, className)
            {
                ToolTip = sDecsr,
                LongDescription = lDescr,
                Image = imBi,
                LargeImage = imBi
            };
        }
    }
}
