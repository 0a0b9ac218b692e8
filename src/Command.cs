/*
 * Numbers the structural framing and columns of a Revit model, spreads each main part's number to
 * the plates, profiles and other parts welded or assembled to it, and writes plate and profile
 * sizes into shared parameters. Switches and parameter rows come from XML files beside the
 * assembly and land in static fields, so the steps must run in order: settings, parameter binding,
 * size reading before size writing, MainPartAnalysis before MsetMainPartNums, and weld and
 * assembly collection before MrewindConnection and MsetMarks. Advance Steel objects are read only
 * inside a FabricationTransaction; Revit values are written in ordinary Transactions. The
 * collecting steps only append, so callers clear ConnectedElementsUids and Assemblies first, as
 * ConAsmbl does.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.SteelConnectionsDB;
using BimacadToolLic;
using MireVo.Properties;

namespace MireVo
{
    /// <summary>
    /// The numbering steps and the state that the commands share. Every list is static, so each
    /// step refills or clears the lists it owns.
    /// </summary>
    public class Command
    {
        public static Document rvtDoc;
        /// <summary>
        /// "RU" or "UA" selects the localized resources in MbyLanguage; any other value, including
        /// "", selects English.
        /// </summary>
        public static string Language = "";
        /// <summary>
        /// Read by MgetDefaultsXML and rewritten from the embedded resource by RepairDefaultsXML.
        /// </summary>
        public static string xmlDefaultsFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Defaults.xml";
        public static string xmlParemetersFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Parameters.xml";

        // Step switches read from the settings section of Parameters.xml.
        public static bool paramSetPlates, paramSetProfiles, numSetMark, numSetMarkSP, conSetMark, conSetGroup, genShowReport;

        // Shared parameters holding the preliminary number and the group of structures.
        public static Guid prelimNumGuid, groupNumGuid;

        /// <summary>
        /// One entry per SharedParameterElement of the project, rebuilt by MgetSharedParameters.
        /// </summary>
        public static List<SharedParameterInfo> sharedParamsList = new List<SharedParameterInfo>();
        /// <summary>
        /// Rows from the plate_parameters section; written to plates by
        /// MsetSinglePlatesParametersValue and MsetJointPlatesAndProfilesParametersValue.
        /// </summary>
        public static List<AddedSParameterInfo> addPlateSParametersList = new List<AddedSParameterInfo>();
        public static List<AddedSParameterInfo> addProfSParametersList = new List<AddedSParameterInfo>();
        /// <summary>
        /// Grows across steps: MainPartAnalysis and UgetUnmarkElemsInfo only add, and nothing here
        /// clears it.
        /// </summary>
        public static List<ReportElementInfo> repErrorElements = new List<ReportElementInfo>();
        /// <summary>
        /// Ordered by group number, then family, then type; MsetMarks relies on this order when an
        /// assembly holds main parts of several marks.
        /// </summary>
        public static List<MarkClass> MarkList = new List<MarkClass>();
        /// <summary>
        /// Filled while Advance Steel objects are open and read later, when only Revit values are
        /// written.
        /// </summary>
        public static List<PlatesInfo> plInfoList = new List<PlatesInfo>();
        public static List<ProfilesInfo> bmInfoList = new List<ProfilesInfo>();
        /// <summary>
        /// Each inner list holds the UniqueIds of the parts that one shop weld joins.
        /// </summary>
        public static List<List<string>> ConnectedElementsUids = new List<List<string>>();
        /// <summary>
        /// Holds assembly member lists until MrewindConnection replaces it with the merged,
        /// non-overlapping groups.
        /// </summary>
        public static List<List<string>> Assemblies = new List<List<string>>();
        /// <summary>
        /// UniqueIds of merged groups that contain no numbered main part; may repeat, so the report
        /// step calls Distinct.
        /// </summary>
        public static List<string> unmarkConnectedElements = new List<string>();

        public class SharedParameterInfo
        {
            public string SPname { get; set; }
            public Guid SPguid { get; set; }
            public BuiltInParameterGroup SPgroup { get; set; }
        }

        /// <summary>
        /// One row of Parameters.xml: APvalue is the placeholder of the value it gets, APexist the
        /// name of the project's shared parameter with that Guid ("" until one is found).
        /// </summary>
        public class AddedSParameterInfo
        {
            public Guid APguid;
            public string APvalue;
            public string APexist = "";
            public BuiltInParameterGroup APgroup;
        }

        public class ReportElementInfo
        {
            public string RepUId;
            public string RepName;
            public string RepType;
            public string RepReason;
        }

        /// <summary>
        /// One mark: the preliminary number shared by all main parts of one group, family and type.
        /// </summary>
        public class MarkClass
        {
            public string MarkPreliminaryNumber;
            public string MarkGroupName;
            /// <summary>
            /// Holds the family name of the grouped parts.
            /// </summary>
            public string MarkSection;
            /// <summary>
            /// Equals MarkMainParts.Count when built by MainPartAnalysis.
            /// </summary>
            public int MarkItemCount;
            public List<Element> MarkMainParts = new List<Element>();
        }

        /// <summary>
        /// Sizes are kept as rounded text from Mmm, ready to be written as parameter values.
        /// </summary>
        public class PlatesInfo
        {
            public Subelement subElem;
            public string plThickness, plWidth, plLength;
        }

        public class ProfilesInfo
        {
            public Subelement subElem;
            public string bmSection, bmLength;
        }

        public class Diagnostic
        {
            public bool diagnosticStatus;
            public int code;
            public string shortMessage;
            public string longMessage;
        }

        #region Defaults and settings
        /// <summary>
        /// Any missing element or attribute throws; the error is logged, false is returned and
        /// Language keeps its previous value.
        /// </summary>
        public static Boolean MgetDefaultsXML()
        {
            try
            {
                XDocument xdoc = XDocument.Load(xmlDefaultsFilePath);
                Language = xdoc.Element("titan").Element("defaults").Elements("default").First(p => p.Attribute("name").Value == "Language").Attribute("value").Value;
                return true;
            }
            catch (Exception e)
            {
                Log.WriteLog(e);
                return false;
            }
        }

        /// <summary>
        /// False when the file can't be written; otherwise the result of reading it again.
        /// </summary>
        public static Boolean RepairDefaultsXML()
        {
            try
            {
                File.WriteAllText(xmlDefaultsFilePath, Resources.Defaults);
            }
            catch (Exception e)
            {
                Log.WriteLog(e);
                return false;
            }
            return MgetDefaultsXML();
        }

        /// <summary>
        /// Reads the step switches, the numbering parameters and the plate and profile rows; the
        /// lists are refilled on each call.
        /// </summary>
        public static Boolean MgetXMLPropetries()
        {
            // Cleared before the try, so a load that fails partway leaves only the rows read
            // before the failure.
            addPlateSParametersList.Clear();
            addProfSParametersList.Clear();
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(xmlParemetersFilePath);
                foreach (XmlNode xnode in xDoc.DocumentElement)
                {
                    foreach (XmlNode childnode in xnode)
                    {
                        // Comments, text nodes and bare elements have no attributes and are
                        // skipped.
                        if (childnode.Attributes == null || childnode.Attributes.Count == 0) continue;
                        string name = childnode.Attributes["name"]?.Value;
                        string value = childnode.Attributes["value"]?.Value;
                        if (xnode.Name == "settings")
                        {
                            // The name attribute must match a public static field of Command
                            // exactly; an unknown name makes GetField return null and the call
                            // throw, which the catch below reports. The comparison is
                            // case-sensitive, so value="True" sets false.
                            typeof(Command).GetField(name, BindingFlags.Public | BindingFlags.Static).SetValue(null, value == "true");
                        }
                        else if (xnode.Name == "numbering_parameters")
                        {
                            // Only the [PrelimNum] and [GroupNum] rows set a Guid; a missing or
                            // malformed guid attribute throws.
                            Guid guid = new Guid(childnode.Attributes["guid"].Value);
                            if (value == "[PrelimNum]") prelimNumGuid = guid;
                            if (value == "[GroupNum]") groupNumGuid = guid;
                        }
                        else if (xnode.Name == "plate_parameters" || xnode.Name == "profile_parameters")
                        {
                            // Enum.Parse is case-sensitive and throws when the group attribute
                            // names no BuiltInParameterGroup member.
                            AddedSParameterInfo row = new AddedSParameterInfo
                            {
                                APguid = new Guid(childnode.Attributes["guid"].Value),
                                APvalue = value,
                                APgroup = (BuiltInParameterGroup)Enum.Parse(typeof(BuiltInParameterGroup), childnode.Attributes["group"].Value)
                            };
                            (xnode.Name == "plate_parameters" ? addPlateSParametersList : addProfSParametersList).Add(row);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Switches and Guids set before the failure keep their new values.
                TaskDialog.Show(Lang.ReadINI(App.LangPath, "Exception", "Settings load from XML error!"), Lang.ReadINI(App.LangPath, "Exception", "Can't load settings from XML file. Check it."));
                Log.WriteLog(e);
                return false;
            }
            return true;
        }

        private static string MbyLanguage(string en, string ru, string ua)
        {
            // Example: Language "UA" returns ua; "EN" or "" returns en.
            return Language == "RU" ? ru : Language == "UA" ? ua : en;
        }
        #endregion

        #region Shared parameters and values of plates and profiles
        public static void MgetSharedParameters(Document doc)
        {
            sharedParamsList.Clear();
            foreach (SharedParameterElement spe in new FilteredElementCollector(doc).OfClass(typeof(SharedParameterElement)))
            {
                // The group comes from the parameter's definition, as the project holds it.
                sharedParamsList.Add(new SharedParameterInfo { SPname = spe.Name, SPguid = spe.GuidValue, SPgroup = spe.GetDefinition().ParameterGroup });
            }
        }

        /// <summary>
        /// Binds the rows that the project lacks as instance parameters, read from the add-in's own
        /// shared parameter file; the user's file is set back afterwards.
        /// </summary>
        public static void MaddSharedParameters(Document doc, Autodesk.Revit.ApplicationServices.Application app, UIApplication uiApp)
        {
            // The add-in's definitions are rewritten each call from the resource matching
            // Language.
            string spFilePath = Path.Combine(Path.GetTempPath(), "MireVoSharedParameters.txt");
            File.WriteAllText(spFilePath, MbyLanguage(Resources.SharedParameters, Resources.SharedParameters_RU, Resources.SharedParameters_UA), Encoding.Unicode);
            // Revit reads definitions only from SharedParametersFilename, so the user's path is
            // swapped out here and restored in the finally block, even when binding throws.
            string userFilePath = app.SharedParametersFilename;
            app.SharedParametersFilename = spFilePath;
            try
            {
                // Every external definition from all groups of the temporary file, matched to rows
                // by Guid below.
                List<ExternalDefinition> definitions = app.OpenSharedParameterFile().Groups.SelectMany(g => g.Definitions).OfType<ExternalDefinition>().ToList();
                // Pairs each row with the categories it binds to: plate rows to connection plates,
                // profile rows to framing, columns and connection profiles.
                var rows = new List<Tuple<AddedSParameterInfo, BuiltInCategory[]>>();
                if (paramSetPlates)
                    rows.AddRange(addPlateSParametersList.Select(r => Tuple.Create(r, new[] { BuiltInCategory.OST_StructConnectionPlates })));
                if (paramSetProfiles)
                    rows.AddRange(addProfSParametersList.Select(r => Tuple.Create(r, new[] { BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_StructConnectionProfiles })));

                using (Transaction tr = new Transaction(doc, "Add shared parameters"))
                {
                    tr.Start();
                    // A parameter that both plates and profiles use is bound once, to all their
                    // categories.
                    foreach (var rowsOfParam in rows.Where(r => r.Item1.APexist == "").GroupBy(r => r.Item1.APguid))
                    {
                        // A row whose Guid isn't in the resource file is skipped without a
                        // message.
                        ExternalDefinition definition = definitions.FirstOrDefault(d => d.GUID == rowsOfParam.Key);
                        if (definition == null) continue;
                        CategorySet categories = new CategorySet();
                        foreach (BuiltInCategory bic in rowsOfParam.SelectMany(r => r.Item2))
                            categories.Insert(Category.GetCategory(doc, bic));
                        // The group comes from the first row of the Guid; plate rows are added
                        // before profile rows, so a Guid in both lists is bound to all four
                        // categories under the plate row's group.
                        doc.ParameterBindings.Insert(definition, new InstanceBinding(categories), rowsOfParam.First().Item1.APgroup);
                    }
                    tr.Commit();
                }
            }
            finally
            {
                app.SharedParametersFilename = userFilePath;
            }
        }

        /// <summary>
        /// Math.Round rounds halves to even: 12.5 gives "12" and 13.5 gives "14"; the result has no
        /// decimal part.
        /// </summary>
        private static string Mmm(double value)
        {
            return Math.Round(value).ToString();
        }

        /// <summary>
        /// An unknown placeholder returns null, which MsetValue treats as nothing to write.
        /// </summary>
        private static string MplateValue(string placeholder, string thickness, string width, string length)
        {
            return placeholder == "[Thickness]" ? thickness : placeholder == "[Width]" ? width : placeholder == "[Length]" ? length : null;
        }

        private static string MprofileValue(string placeholder, string section, string length)
        {
            return placeholder == "[Section]" ? section : placeholder == "[Length]" ? length : null;
        }

        /// <summary>
        /// Writes a value into the shared parameter with the Guid: an element's own parameter, or
        /// the sub-element's parameter whose SharedParameterElement has that Guid.
        /// </summary>
        private static void MsetValue(Document doc, Element elem, Subelement sub, Guid guid, string value)
        {
            // Null comes from a placeholder with no matching value.
            if (value == null) return;
            if (elem != null)
            {
                // A missing or read-only parameter on the element is skipped without a message.
                Parameter p = elem.get_Parameter(guid);
                if (p == null || p.IsReadOnly) return;
                // An integer parameter needs whole-number text, such as "12" from Mmm; int.Parse
                // throws on anything else.
                if (p.StorageType == StorageType.Integer) p.Set(int.Parse(value));
                else p.Set(value);
                return;
            }
            // A sub-element exposes parameter ids, so the match is made through each id's
            // SharedParameterElement Guid; read-only state isn't checked here.
            foreach (ElementId paramId in sub.GetAllParameters())
            {
                if (doc.GetElement(paramId) is SharedParameterElement spe && spe.GuidValue == guid)
                {
                    // The type of the stored value decides whether the text is parsed to an
                    // integer.
                    if (sub.GetParameterValue(paramId) is IntegerParameterValue)
                        sub.SetParameterValue(paramId, new IntegerParameterValue(int.Parse(value)));
                    else
                        sub.SetParameterValue(paramId, new StringParameterValue(value));
                }
            }
        }

        /// <summary>
        /// Handles plates standing outside steel connections; no paramSetPlates switch is read
        /// here.
        /// </summary>
        public static void MsetSinglePlatesParametersValue(Document doc)
        {
            List<SteelProxyElement> singlePlateList = new FilteredElementCollector(doc).WhereElementIsNotElementType().OfClass(typeof(SteelProxyElement)).Cast<SteelProxyElement>().Where(i => i.GeomType == GeomObjectType.Plate_Single).ToList();
            // The FabricationTransaction gives access to the Advance Steel plate, the inner
            // Transaction lets values be written; the Revit transaction is committed first, then
            // the fabrication one.
            using (FabricationTransaction ft = new FabricationTransaction(doc, true, "Get single plates"))
            using (Transaction tr = new Transaction(doc, "Set single plates parameters"))
            {
                tr.Start();
                foreach (SteelProxyElement plateElem in singlePlateList)
                {
                    // Proxies without an Advance Steel Plate behind them are skipped.
                    if (!(UgetFilerObject(doc, new Reference(plateElem)) is Plate plate)) continue;
                    foreach (AddedSParameterInfo row in addPlateSParametersList)
                        MsetValue(doc, plateElem, null, row.APguid, MplateValue(row.APvalue, Mmm(plate.Thickness), Mmm(plate.GetWidth()), Mmm(plate.GetLength())));
                }
                tr.Commit();
                ft.Commit();
            }
        }

        /// <summary>
        /// The read half of the joint step: sizes are taken here and written by
        /// MsetJointPlatesAndProfilesParametersValue.
        /// </summary>
        public static void MgetJointPlatesAndProfilesParametersValue(Document doc)
        {
            plInfoList.Clear();
            bmInfoList.Clear();
            using (FabricationTransaction ft = new FabricationTransaction(doc, true, "Get joint plates and profiles"))
            {
                // Sub-elements that are neither plates nor beams, such as bolts or welds, add
                // nothing.
                foreach (Subelement sub in ConAsmbl.MgetSubelements(doc))
                {
                    FilerObject fo = UgetFilerObject(doc, sub.GetReference());
                    if (fo is Plate plate)
                        plInfoList.Add(new PlatesInfo { subElem = sub, plThickness = Mmm(plate.Thickness), plWidth = Mmm(plate.GetWidth()), plLength = Mmm(plate.GetLength()) });
                    else if (fo is Beam beam)
                        bmInfoList.Add(new ProfilesInfo { subElem = sub, bmSection = beam.ProfName, bmLength = Mmm(beam.GetLength()) });
                }
                ft.Commit();
            }
        }

        /// <summary>
        /// Uses only plInfoList and bmInfoList, so it must follow
        /// MgetJointPlatesAndProfilesParametersValue in the same run.
        /// </summary>
        public static void MsetJointPlatesAndProfilesParametersValue(Document doc)
        {
            using (Transaction tr = new Transaction(doc, "Set joint plates and profiles parameters"))
            {
                tr.Start();
                if (paramSetPlates)
                    foreach (PlatesInfo item in plInfoList)
                        foreach (AddedSParameterInfo row in addPlateSParametersList)
                            MsetValue(doc, null, item.subElem, row.APguid, MplateValue(row.APvalue, item.plThickness, item.plWidth, item.plLength));
                if (paramSetProfiles)
                    foreach (ProfilesInfo item in bmInfoList)
                        foreach (AddedSParameterInfo row in addProfSParametersList)
                            MsetValue(doc, null, item.subElem, row.APguid, MprofileValue(row.APvalue, item.bmSection, item.bmLength));
                tr.Commit();
            }
        }
        #endregion

        #region Main parts
        /// <summary>The instance's group of structures, else its type's; null when neither has one.</summary>
        private static int? MgetGroupNum(Document doc, Element part)
        {
            Parameter grNum = part.get_Parameter(groupNumGuid);
            // A missing parameter, or one with no value, falls back to the element's type.
            if (grNum == null || !grNum.HasValue) grNum = doc.GetElement(part.GetTypeId())?.get_Parameter(groupNumGuid);
            return grNum != null && grNum.HasValue ? grNum.AsInteger() : (int?)null;
        }

        /// <summary>
        /// Main parts of one group, family and type share a mark: the group's prefix and a running
        /// number within the group, marks ordered by family, then type.
        /// </summary>
        public static void MainPartAnalysis(Document doc)
        {
            // The groups resource is keyed by its num attribute; a repeated num makes ToDictionary
            // throw.
            MarkList.Clear();
            Dictionary<int, XElement> groups = XDocument.Parse(MbyLanguage(Resources.Groups, Resources.Groups_RU, Resources.Groups_UA)).Root.Elements("group").ToDictionary(g => (int)g.Attribute("num"));
            List<Element> mainParts = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_StructuralFraming).WhereElementIsNotElementType().ToList();
            mainParts.AddRange(new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_StructuralColumns).WhereElementIsNotElementType());

            var parts = new List<Tuple<int, FamilySymbol, Element>>();
            foreach (Element part in mainParts)
            {
                int? grNum = MgetGroupNum(doc, part);
                FamilySymbol fs = doc.GetElement(part.GetTypeId()) as FamilySymbol;
                // Parts without a group go to the report and get no mark.
                if (grNum == null)
                {
                    repErrorElements.Add(new ReportElementInfo { RepUId = part.UniqueId, RepName = part.Name, RepType = fs?.FamilyName, RepReason = Lang.ReadINI(App.LangPath, "Dialog", "Group not set") });
                    continue;
                }
                parts.Add(Tuple.Create(grNum.Value, fs, part));
            }

            // Groups are numbered in ascending order of their group number.
            foreach (var group in parts.GroupBy(p => p.Item1).OrderBy(g => g.Key))
            {
                // A group number missing from the resource uses the number itself: group 7 gives
                // name "7" and marks "7-1", "7-2".
                string name = groups.ContainsKey(group.Key) ? groups[group.Key].Attribute("name").Value : group.Key.ToString();
                string prefix = groups.ContainsKey(group.Key) ? groups[group.Key].Attribute("prefix").Value : group.Key + "-";
                // Numbering restarts in each group.
                int number = 0;
                // Example: group prefix "B" with family F1 types T1 and T2 and family F2 type T1
                // gives B1, B2 and B3 in that order; parts without a FamilySymbol share a null key
                // that sorts first.
                foreach (var mark in group.GroupBy(p => new { family = p.Item2?.FamilyName, type = p.Item2?.Name }).OrderBy(m => m.Key.family).ThenBy(m => m.Key.type))
                {
                    MarkList.Add(new MarkClass
                    {
                        MarkPreliminaryNumber = prefix + (++number),
                        MarkGroupName = name,
                        MarkSection = mark.Key.family,
                        MarkItemCount = mark.Count(),
                        MarkMainParts = mark.Select(p => p.Item3).ToList()
                    });
                }
            }
        }

        /// <summary>
        /// Uses MarkList from MainPartAnalysis; the switches decide whether the Mark parameter, the
        /// preliminary number parameter, or both are written.
        /// </summary>
        public static void MsetMainPartNums(Document doc)
        {
            using (Transaction tr = new Transaction(doc, "Set main parts numbers"))
            {
                tr.Start();
                foreach (MarkClass mark in MarkList)
                {
                    foreach (Element part in mark.MarkMainParts)
                    {
                        Parameter markParam = part.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                        // A missing or read-only Mark parameter is skipped without a message.
                        if (numSetMark && markParam != null && !markParam.IsReadOnly) markParam.Set(mark.MarkPreliminaryNumber);
                        if (numSetMarkSP) MsetValue(doc, part, null, prelimNumGuid, mark.MarkPreliminaryNumber);
                    }
                }
                tr.Commit();
            }
        }
        #endregion

        #region Welds, assemblies and marks of connected parts
        /// <summary>
        /// A shop weld gives the UniqueIds of the parts it joins as one list: a sub-element's own
        /// UniqueId, else its element's.
        /// </summary>
        private static void MaddWeldedParts(Document doc, Reference weldRef)
        {
            // Only shop welds form assemblies; site welds and non-weld objects add nothing.
            if (!(UgetFilerObject(doc, weldRef) is WeldPattern weld) || weld.AssemblyLocation == AtomicElement.eAssemblyLocation.kSite) return;
            IEnumerable<ObjectId> connectedObjIds = null;
            // GetConnectedObjects fills connectedObjIds with the objects joined at the weld's own
            // assembly location.
            weld.GetConnectedObjects(ref connectedObjIds, weld.AssemblyLocation);
            List<string> uids = new List<string>();
            foreach (ObjectId id in connectedObjIds)
            {
                Reference partRef = UgetRefFromHandle(doc, id.Handle);
                // Objects with no Revit reference are left out of the list.
                if (partRef == null) continue;
                Subelement sbe = doc.GetSubelement(partRef);
                // The same UniqueId choice is used when ConAsmbl and MsetMarks look parts up.
                uids.Add(sbe != null ? sbe.UniqueId : doc.GetElement(partRef).UniqueId);
            }
            // A weld whose parts can't be resolved adds no empty list.
            if (uids.Count > 0) ConnectedElementsUids.Add(uids);
        }

        /// <summary>
        /// Every steel proxy is passed in; non-welds drop out inside MaddWeldedParts.
        /// </summary>
        public static void MgetSingleWelds(Document doc)
        {
            using (FabricationTransaction ft = new FabricationTransaction(doc, true, "Get single welds"))
            {
                foreach (Element weld in new FilteredElementCollector(doc).WhereElementIsNotElementType().OfClass(typeof(SteelProxyElement)))
                    MaddWeldedParts(doc, new Reference(weld));
                ft.Commit();
            }
        }

        public static void MgetJointWelds(Document doc)
        {
            using (FabricationTransaction ft = new FabricationTransaction(doc, true, "Get joint welds"))
            {
                foreach (Subelement sub in ConAsmbl.MgetSubelements(doc))
                    MaddWeldedParts(doc, sub.GetReference());
                ft.Commit();
            }
        }

        /// <summary>
        /// Appends one list of member UniqueIds per AssemblyInstance.
        /// </summary>
        public static void McollectAssemblies(Document doc)
        {
            foreach (AssemblyInstance assembly in new FilteredElementCollector(doc).OfClass(typeof(AssemblyInstance)))
                Assemblies.Add(assembly.GetMemberIds().Select(id => doc.GetElement(id).UniqueId).ToList());
        }

        /// <summary>Merges the weld and assembly lists that share a UniqueId until none do.</summary>
        public static void MrewindConnection()
        {
            // Each list absorbs every merged list it overlaps, so chains join: [A,B], [C,D], [B,C]
            // end as one list {A,B,C,D} and the lists left are disjoint.
            List<List<string>> merged = new List<List<string>>();
            foreach (List<string> list in ConnectedElementsUids.Concat(Assemblies))
            {
                List<string> current = list.Distinct().ToList();
                foreach (List<string> other in merged.Where(m => m.Intersect(current).Any()).ToList())
                {
                    current = other.Union(current).ToList();
                    merged.Remove(other);
                }
                merged.Add(current);
            }
            // Weld and assembly lists both end in Assemblies; ConnectedElementsUids keeps its
            // unmerged lists.
            Assemblies = merged;
        }

        /// <summary>
        /// Each assembly takes the mark and group of its first main part in MarkList order and
        /// writes them into its other parts; an assembly with no main part is kept for the report.
        /// </summary>
        public static void MsetMarks(Document doc)
        {
            Dictionary<string, Subelement> subelements = ConAsmbl.MgetSubelements(doc).ToDictionary(s => s.UniqueId);
            // Main parts already carry their own marks and are never overwritten here.
            HashSet<string> mainPartUids = new HashSet<string>(MarkList.SelectMany(m => m.MarkMainParts).Select(e => e.UniqueId));
            using (Transaction tr = new Transaction(doc, "Set marks of connected parts"))
            {
                tr.Start();
                foreach (List<string> assembly in Assemblies)
                {
                    // The first match in MarkList order wins, so an assembly holding main parts of
                    // several marks takes the lowest group, then family and type.
                    MarkClass mark = MarkList.FirstOrDefault(m => m.MarkMainParts.Any(e => assembly.Contains(e.UniqueId)));
                    if (mark == null)
                    {
                        unmarkConnectedElements.AddRange(assembly);
                        continue;
                    }
                    // Never null for a part in MarkList, since MainPartAnalysis drops parts
                    // without a group.
                    string group = MgetGroupNum(doc, mark.MarkMainParts.First(e => assembly.Contains(e.UniqueId))).ToString();
                    foreach (string uid in assembly.Where(u => !mainPartUids.Contains(u)))
                    {
                        Element elem = doc.GetElement(uid);
                        // Parts that are elements are written through their own parameter,
                        // sub-elements through their shared parameters; MsetValue prefers the
                        // element when both exist.
                        subelements.TryGetValue(uid, out Subelement sub);
                        if (elem == null && sub == null) continue;
                        if (conSetMark) MsetValue(doc, elem, sub, prelimNumGuid, mark.MarkPreliminaryNumber);
                        if (conSetGroup) MsetValue(doc, elem, sub, groupNumGuid, group);
                    }
                }
                tr.Commit();
            }
        }
        #endregion

        #region Report
        public static void UgetUnmarkElemsInfo(Document doc)
        {
            // Materialized once so that each UniqueId lookup doesn't collect again.
            List<Subelement> subelements = ConAsmbl.MgetSubelements(doc).ToList();
            foreach (string uid in unmarkConnectedElements.Distinct())
            {
                Element elem = doc.GetElement(uid);
                Subelement sub = subelements.FirstOrDefault(s => s.UniqueId == uid);
                repErrorElements.Add(new ReportElementInfo
                {
                    RepUId = uid,
                    RepName = elem != null ? elem.Name : sub?.Name,
                    RepType = (elem != null ? elem.Category : sub?.Category)?.Name,
                    RepReason = Lang.ReadINI(App.LangPath, "Dialog", "Main part not found")
                });
            }
        }

        /// <summary>
        /// Modeless form; any model change it requests goes through the external event, since Revit
        /// accepts such changes only from an API context.
        /// </summary>
        public static void MshowReport()
        {
            ExternalEventNumReportFormResult handler = new ExternalEventNumReportFormResult();
            ExternalEvent exEvent = ExternalEvent.Create(handler);
            new MainNumReportForm(MarkList, exEvent, handler).Show();
        }
        #endregion

        #region Licence and Advance Steel look-ups
        /// <summary>
        /// Either licence suffices: one tied to the running Revit version number, or one for all
        /// versions, both checked against the key file beside the assembly and the lower-cased user
        /// name.
        /// </summary>
        public static bool CheckLicense(Autodesk.Revit.ApplicationServices.Application app)
        {
            string keyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\key.lic";
            License l1 = new License("TitanRvtPro" + app.VersionNumber, keyPath, Environment.UserName.ToLower());
            License l2 = new License("TitanRvtProAll", keyPath, Environment.UserName.ToLower());
            return l1.IsLicensed || l2.IsLicensed;
        }

        /// <summary>The Advance Steel object behind a reference, or null when there is none.</summary>
        public static FilerObject UgetFilerObject(Document doc, Reference reference)
        {
            // Guid.Empty means the reference has no Advance Steel counterpart; callers here call
            // this inside a FabricationTransaction.
            Guid guid = SteelElementProperties.GetFabricationUniqueID(doc, reference);
            if (guid == Guid.Empty) return null;
            // The fabrication Guid is turned into a handle through the UID dictionary of the
            // current Advance Steel database.
            string handle = Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.GetCurrentDocument().CurrentDatabase.getUidDictionary().GetHandle(guid);
            return handle == null ? null : FilerObject.GetFilerObjectByHandle(handle);
        }

        /// <summary>
        /// The reverse look-up: a handle gives the Advance Steel object, whose unique id gives the
        /// Revit reference; null when the handle names no object.
        /// </summary>
        public static Reference UgetRefFromHandle(Document doc, string handle)
        {
            FilerObject fo = FilerObject.GetFilerObjectByHandle(handle);
            return fo == null ? null : SteelElementProperties.GetReference(doc, fo.GetUniqueId());
        }
        #endregion
    }
}
