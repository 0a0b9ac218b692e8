/*
 * Colours the structural beams and columns of the model in the active 3D view by group number, one
 * colour per distinct number. It first reads the GUID of the group-number shared parameter from
 * the XML configuration file. A pass over beam and column types then forms groups keyed by that
 * number, each keeping its family and type name pairs. A pass over placed instances files each
 * element's id by its own value or by its type's names, and each group's ids are then painted with
 * its colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows;
using System.Xml;

namespace MireVo
{
    [Transaction(TransactionMode.Manual)]
    public class GroupConsMark : IExternalCommand

    {
        /// <summary>
        /// One entry per distinct group number. The colour is fixed when the entry is created, and
        /// the two lists are filled during the type pass and the instance pass.
        /// </summary>
        public class Groups
        {
            public int groupNum;
            public Color color;
            /// <summary>
            /// Family name and type name pairs of the types carrying this number; instances with no
            /// value of their own are matched against them.
            /// </summary>
            public List<Tuple<string, string>> famNameitemNameList = new List<Tuple<string, string>>();
            public List<ElementId> elementIds = new List<ElementId>();
        }

        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            //здесь парсим XML для получения GUID параметра групп 

            Guid GroupNumParam_guid;
            try
            {
                Guid guid = new Guid();                
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(MireVo.Command.xmlParemetersFilePath);
                XmlElement xRoot = xmlDoc.DocumentElement;
                // Only children of sections named numbering_parameters are searched, and the first
                // node whose value attribute is [GroupNum] supplies the GUID. The break leaves
                // only the inner loop. An unreadable file, a node with attributes but no value or
                // guid attribute, or a malformed GUID throws and lands in the catch below.
                foreach (XmlNode xSection in xRoot)
                {
                    if (xSection.Name == "numbering_parameters")
                    {
                        foreach (XmlNode xNode in xSection)
                        {
                            if (xNode.Attributes.Count > 0)
                            {
                                XmlNode value = xNode.Attributes.GetNamedItem("value");
                                if (value.Value == "[GroupNum]")
                                {                                  
                                    XmlNode attr_guid = xNode.Attributes.GetNamedItem("guid");
                                    guid = new Guid(attr_guid.Value);
                                    break;
                                }
                            }
                        }
                    }
                }
                GroupNumParam_guid = guid;
            }
            catch (Exception ex)
            {
                // Any configuration failure is logged and shown with localised text, and the
                // command ends before the model is touched.
                Log.WriteLog(ex);
                MessageBox.Show(Lang.ReadINI(App.LangPath, "Dialog", "Group of structures parameter isn't found in the XML configuration file."), Lang.ReadINI(App.LangPath, "Dialog", "Group of structures by colors"));
                return Result.Cancelled;
            }
            //здесь загружаем модель
                    
                UIDocument uiDoc = commandData.Application.ActiveUIDocument;
                Document doc = uiDoc.Document;

                //проверяем что мы в 3D моделе
                if (doc.ActiveView.ViewType != ViewType.ThreeD)
                {
                    // Cancels with no changes outside a 3D view; the dialog text comes from the
                    // language INI, falling back to these English keys.
                    System.Windows.MessageBox.Show(Lang.ReadINI(App.LangPath, "Dialog", "This command can only be used in 3D models"), Lang.ReadINI(App.LangPath, "Dialog", "Group of structures by colors"));
                    return Result.Cancelled;
                }
                         
                MireVo.Command.MgetSharedParameters(doc);
                //здесь создаем список с названиями и цветами групп
                List<Groups> groupsOfStructuresList = new List<Groups>();

                //здесь создаем пул цветов для заполнения
                //жестко закодируем 14 цветов которыми будем заполнять группы
                int numOfColors = 0;
                // Fourteen colours; groups beyond the fourteenth all share the last one.
                Color[] colorPool = {
                    new Color( 255, 255, 000),
                    new Color( 000, 255, 000 ),
                    new Color( 000, 255, 255 ),
                    new Color( 000, 000, 164 ),
                    new Color( 255, 000, 255 ),
                    new Color( 255, 128, 064 ),
                    new Color( 000, 128, 255 ),
                    new Color( 182, 064, 255 ),
                    new Color( 255, 000, 128 ),
                    new Color( 000, 128, 128 ),
                    new Color( 255, 128, 128 ),
                    new Color( 000, 128, 192 ),
                    new Color( 128, 064, 000 ),
                    new Color( 128, 128, 128 )
                 };

                //выгружаем все типоразмеры колонн и балок, читаем параметры групп в каждом item, name семейства добавляем их в groupsOfStructuresList
                List<Element> markBeams = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_StructuralFraming).WhereElementIsElementType().Cast<Element>().ToList(); //типоразмеры балок
                List<Element> markColumns = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_StructuralColumns).WhereElementIsElementType().Cast<Element>().ToList(); //типоразмеры колонн
                
                // elementTypes is the same list object as markBeams, so AddRange also grows markBeams.
                List<Element> elementTypes = markBeams; //формируем список с типоразмерами балок и колонн
                elementTypes.AddRange(markColumns);                
                // Beam types come before column types, so colours follow the order in which each
                // number first appears. Example: numbers 5, 2, 5, 9 give 5 pool index 0, 2 index 1
                // and 9 index 2, and the second 5 only adds its name pair.
                foreach (Element elementType in elementTypes)
                {
                    // Types without the shared parameter return null, and types where it is unset
                    // report no value; both are skipped and join no group.
                    Parameter grNum = elementType.get_Parameter(GroupNumParam_guid);
                    if (grNum != null)
                    {
                        if (grNum.HasValue)
                        {
                            int grNumValue = grNum.AsInteger();
                        
                            // The type is cast to FamilySymbol for its family name, and the
                            // grouping key for instances is that family name together with the
                            // type name.
                            FamilySymbol fs = doc.GetElement(elementType.Id) as FamilySymbol; //FamilySymbol это выгружаемый типоразмер
                            if (fs.FamilyName != null)
                            {
                                bool existingGroupNumAdded = false;
                                // Linear search for a group with the same number; on a hit the
                                // pair is appended and no colour index is used.
                                foreach (Groups group in groupsOfStructuresList)
                                {
                                    if (grNumValue == group.groupNum)
                                    {
                                        group.famNameitemNameList.Add(new Tuple<string, string>(fs.FamilyName, elementType.Name));
                                        existingGroupNumAdded = true;
                                        break;
                                    }
                                }
                                if (existingGroupNumAdded == false)
                                {
                                    // Worked example: when the fifteenth group arrives numOfColors
                                    // is 14, which is reset to 13 before indexing; the increment
                                    // after it makes 14 again, so the next new group is clamped
                                    // the same way.
                                    if (numOfColors > colorPool.Count() - 1) //проверяем чтоб не переполнить пул цветов там всего 14
                                    {
                                        numOfColors = colorPool.Count() - 1;
                                    }
                                    // This collection initializer adds the pair to the list
                                    // already made by the field initializer instead of replacing
                                    // it.
                                    Groups newGroup = new Groups
                                    {
                                        groupNum = grNumValue,
                                        color = colorPool[numOfColors],
                                        famNameitemNameList = { new Tuple<string, string>(fs.FamilyName, elementType.Name) }
                                    };
                                    groupsOfStructuresList.Add(newGroup);
                                    numOfColors++;
                                }
                            }
                        }
                    }
                }

            //выгружаем балки и колонны из проекта читаем их номера групп и заполняем в elementIds
            List<Element> beams = new FilteredElementCollector(doc).WhereElementIsNotElementType().OfCategory(BuiltInCategory.OST_StructuralFraming).ToList();
            List<Element> columns = new FilteredElementCollector(doc).WhereElementIsNotElementType().OfCategory(BuiltInCategory.OST_StructuralColumns).ToList();              
            // As with the types, beams and structuralElements are one list object, so AddRange
            // also appends the columns to beams.
            List<Element> structuralElements = beams; //формируем список с балками и колоннами в проекте
            structuralElements.AddRange(columns);
            foreach (Element element in structuralElements)
            {
                Parameter grNum = element.get_Parameter(GroupNumParam_guid);
                // An instance's own group value wins over its type's, and one with no value or no
                // such parameter (bound to types) falls back to its type's group; a number seen
                // only on instances still gets a new group and the next free colour.
                if (grNum != null && grNum.HasValue) //заполняем Id балок по шаринг параметру
                {
                    int grNumValue = grNum.AsInteger();
                    bool existingGroupNumAdded = false;
                    // Same search as in the type pass, but here the instance's id is recorded
                    // instead of a name pair.
                    foreach (Groups group in groupsOfStructuresList)
                    {
                        if (grNumValue == group.groupNum)
                        {
                            existingGroupNumAdded = true;
                            ElementId elemId = element.Id;
                            if (elemId != null)
                            {
                                group.elementIds.Add(elemId);
                            }
                            break;
                        }
                    }
                    if (existingGroupNumAdded == false)
                    {
                        if (numOfColors > colorPool.Count() - 1) //проверяем чтоб не переполнить пул цветов там всего 14
                        {
                            numOfColors = colorPool.Count() - 1;
                        }
                        // A group created here has an empty name-pair list, so instances without
                        // their own value can never fall back into it.
                        Groups newGroup = new Groups
                        {
                            groupNum = grNumValue,
                            color = colorPool[numOfColors],
                            elementIds = { element.Id }
                        };
                        groupsOfStructuresList.Add(newGroup);
                        numOfColors++;
                    }
                }
                else //проверяем что грНум шаринг параметр пустой, значит заполняем по семейству имени типа (использовать грНум семейства, если он есть)
                {
                    // The family parameter's display string is compared with the stored family
                    // name, and the instance's Name with the stored type name.
                    Parameter elementFamily = element.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM);
                    if (elementFamily != null)
                    {
                        if (elementFamily.HasValue && element.Name != null)
                        {
                            bool grNumAdded = false;
                            // The first group holding a matching pair takes the element, and
                            // grNumAdded breaks out of both loops, so an element joins one group
                            // at most. Instances matching no pair stay uncoloured.
                            foreach (Groups group in groupsOfStructuresList)
                            {
                                foreach (Tuple<string, string> nameOfFamilyTypes in group.famNameitemNameList)
                                {
                                    if (nameOfFamilyTypes.Item1 == elementFamily.AsValueString() && nameOfFamilyTypes.Item2 == element.Name)
                                    {
                                        ElementId elemId = element.Id;
                                        if (elemId != null)
                                        {                                        
                                            group.elementIds.Add(elemId);
                                            grNumAdded = true;
                                            break;
                                        }
                                    }
                                }
                                if (grNumAdded)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            //окрашиваем все элементы в списке
            if (groupsOfStructuresList.Count() > 0)
            {
                // Each group is painted separately with its own colour; a group built from types
                // with no placed instances passes an empty id list.
                foreach (Groups group in groupsOfStructuresList)
                {
                    MireVo.SecMark.MelementGraphicOverridingColor(doc, group.elementIds, group.color, 0);
                }
            }
            else
            {
                // Reached only when no type and no instance carried a group number, so there is
                // nothing to colour and the command cancels.
                System.Windows.MessageBox.Show(Lang.ReadINI(App.LangPath, "Dialog", "Groups of structures are not found in the project."), Lang.ReadINI(App.LangPath, "Dialog", "Warning!"));
                return Result.Cancelled;
            }

            return Result.Succeeded;
        }
    }
}
