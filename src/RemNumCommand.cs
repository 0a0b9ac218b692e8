/*
 * Clears chosen parameter values on structural framing, columns, single plates and steel
 * connection subelements. The set of parameters comes from an XML file picked by language and
 * loaded into the static list removableParameters. The list is loaded before the RemoveNum dialog
 * opens and read after it closes with OK. Clearing then runs in three transactions: main elements
 * (setMain), single-plate proxies (setSub), and plate and profile subelements (setSub). A string
 * becomes empty, an integer 0 and a double 0.0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.UI;

namespace MireVo
{
	[Transaction(TransactionMode.Manual)]
	public class RemNumCommand : IExternalCommand
	{
		/// <summary>
		/// Default path beside the assembly; MgetRemNumSettingsXML may replace it according to the
		/// language.
		/// </summary>
		public static string xmlRemNumSettingsPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\RemParameters.xml";
		/// <summary>
		/// Static list shared with the RemoveNum dialog; cleared and refilled on every Execute.
		/// </summary>
		public static List<RemoveParamVal> removableParameters = new List<RemoveParamVal>();
		public class RemoveParamVal
		{
			public RemoveParamVal() { }
			public string name;
			public Guid guid;
			public bool setMain;
			public bool setSub;
		}

		public static RemoveNum removeNumDialog;
		public static System.Windows.Forms.DialogResult remFormDialogResult;
		public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			Autodesk.Revit.ApplicationServices.Application app = commandData.Application.Application;
			if (!Command.CheckLicense(app))
			{
				System.Windows.Forms.MessageBox.Show(Lang.ReadINI(App.LangPath, "License", "Functionality of this command is limited. Full functionality is available in licensed version of Titan for Revit PRO. License not found."), "Titan for Revit");
				return Autodesk.Revit.UI.Result.Failed;
			}
			// Clearing first stops entries from an earlier run from piling up, since the loader
			// only appends.
			removableParameters.Clear();
			// A failed load has already shown its own dialog and been logged, so the command just
			// returns Failed without opening the form.
			if (MgetRemNumSettingsXML())
			{
				removeNumDialog = new RemoveNum();
				removeNumDialog.ShowDialog();
			}
			else
			{
				return Autodesk.Revit.UI.Result.Failed;
			}
			// The RemoveNum form sets remFormDialogResult whenever it closes, so only an OK of this
			// run passes this check.
			if (remFormDialogResult == System.Windows.Forms.DialogResult.OK)
			{
				Document doc = commandData.Application.ActiveUIDocument.Document;
				//Get all structural elements
				List<Element> elmList = new List<Element>();
				// Only instances of framing and columns are collected; types are excluded, so type
				// parameters are never touched.
				List<Element> framingInstanceList = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_StructuralFraming).WhereElementIsNotElementType().Cast<Element>().ToList();
				List<Element> columnsInstanceList = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_StructuralColumns).WhereElementIsNotElementType().Cast<Element>().ToList();
				elmList.AddRange(framingInstanceList);
				elmList.AddRange(columnsInstanceList);

				using (Transaction tr = new Transaction(doc))
				{
					tr.Start("Add parameters to structural elements");
					foreach (Element elm in elmList)
					{
						//For each parameter guid check if element has it and remove them
						foreach (RemoveParamVal param in removableParameters)
						{
							//Mark parameter removal
							if (param.name == "Марка" || param.name == "Mark")
							{
								Parameter markParam = elm.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
								if (markParam != null && !markParam.IsReadOnly) markParam.Set("");
							}
							else
							{
								Parameter elmParam;
								// Only parameters that currently hold a value are reset. The
								// parameter is found by its shared-parameter GUID, not by name.
								if (param.setMain && (null != (elmParam = elm.get_Parameter(param.guid))) && elmParam.HasValue)
								{
									if (elmParam.StorageType == StorageType.String) elmParam.Set("");
									if (elmParam.StorageType == StorageType.Integer) elmParam.Set(0);
									if (elmParam.StorageType == StorageType.Double) elmParam.Set(0.0);
								}
							}
						}

					}
					tr.Commit();
				}

				// Only steel proxy elements whose geometry is a single plate are cleared here, and
				// only for entries with setSub.
				List<SteelProxyElement> singlePlateList = new FilteredElementCollector(doc).WhereElementIsNotElementType().OfClass(typeof(SteelProxyElement)).Cast<SteelProxyElement>().Where(i => i.GeomType == GeomObjectType.Plate_Single).ToList();
				using (Transaction tr = new Transaction(doc))
				{
					tr.Start("Add parameters to single plates");
					foreach (Element elm in singlePlateList)
					{
						//For each parameter guid check if element has it and remove them

						foreach (RemoveParamVal param in removableParameters)
						{
							Parameter elmParam;

							if (param.setSub && (null != (elmParam = elm.get_Parameter(param.guid))) && elmParam.HasValue)
							{
								if (elmParam.StorageType == StorageType.String) elmParam.Set("");
								if (elmParam.StorageType == StorageType.Integer) elmParam.Set(0);
								if (elmParam.StorageType == StorageType.Double) elmParam.Set(0.0);
							}
						}
					}
					tr.Commit();
				}
				// The loops below read Command.plInfoList and Command.bmInfoList straight after
				// this call.
				Command.MgetJointPlatesAndProfilesParametersValue(doc);
				using (Transaction tr = new Transaction(doc))
				{
					tr.Start("Add parameters for plate and profiles subelements");
					foreach (RemoveParamVal param in removableParameters)
					{
						if (param.setSub)
						{
							foreach (Command.PlatesInfo item in Command.plInfoList)
							{
								List<ElementId> subparamids = item.subElem.GetAllParameters().ToList();
								foreach (ElementId paramid in subparamids)
								{
									// Subelement parameters are listed by id, so each id is looked
									// up as a shared parameter and matched by GUID to the entry.
									if (doc.GetElement(paramid) is SharedParameterElement spe && spe.GuidValue == param.guid)
									{
										// The new value object keeps the matched value's kind:
										// string, integer or double. Any other kind is left as it
										// is.
										if (item.subElem.GetParameterValue(paramid) is StringParameterValue)
										{
											item.subElem.SetParameterValue(paramid, new StringParameterValue());
										}
										else if (item.subElem.GetParameterValue(paramid) is IntegerParameterValue)
										{
											item.subElem.SetParameterValue(paramid, new IntegerParameterValue());
										}
										else if (item.subElem.GetParameterValue(paramid) is DoubleParameterValue)
										{
											item.subElem.SetParameterValue(paramid, new DoubleParameterValue());
										}
									}
								}
							}
							foreach (Command.ProfilesInfo item in Command.bmInfoList)
							{
								List<ElementId> subparamids = item.subElem.GetAllParameters().ToList();
								foreach (ElementId paramid in subparamids)
								{
									if (doc.GetElement(paramid) is SharedParameterElement spe && spe.GuidValue == param.guid)
									{
										if (item.subElem.GetParameterValue(paramid) is StringParameterValue)
										{
											item.subElem.SetParameterValue(paramid, new StringParameterValue());
										}
										else if (item.subElem.GetParameterValue(paramid) is IntegerParameterValue)
										{
											item.subElem.SetParameterValue(paramid, new IntegerParameterValue());
										}
										else if (item.subElem.GetParameterValue(paramid) is DoubleParameterValue)
										{
											item.subElem.SetParameterValue(paramid, new DoubleParameterValue());
										}
									}
								}
							}
						}
					}
					tr.Commit();
				}
			}

			return Autodesk.Revit.UI.Result.Succeeded;
		}

		/// <summary>
		/// Returns false after showing an error and logging when the file cannot be read or parsed,
		/// and true otherwise. Entries parsed before a failure stay in removableParameters.
		/// </summary>
		public static Boolean MgetRemNumSettingsXML()
		{
			// RU and UA pick their own file and EN picks the default one. Any other language keeps
			// the current path.
			if (Command.Language == "RU")
				xmlRemNumSettingsPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\RemParameters_RU.xml";
			else if (Command.Language == "UA")
				xmlRemNumSettingsPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\RemParameters_UA.xml";
			else if (Command.Language == "EN")
				xmlRemNumSettingsPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\RemParameters.xml";

			try

			{
				XmlDocument xDoc = new XmlDocument();
				xDoc.Load(xmlRemNumSettingsPath);

				XmlElement xRoot = xDoc.DocumentElement;
				// Only root children named removed_parameters are read, and every child element
				// inside them that has attributes becomes one entry.
				foreach (XmlNode xnode in xRoot)
				{
					if (xnode.Name == "removed_parameters")
					{
						foreach (XmlNode childnode in xnode)
						{
							if (childnode.Attributes != null && childnode.Attributes.Count > 0)
							{
								RemoveParamVal remParamValInfo = new RemoveParamVal();
								XmlNode nameAttr = childnode.Attributes.GetNamedItem("name");
								XmlNode guidAttr = childnode.Attributes.GetNamedItem("guid");
								XmlNode smAttr = childnode.Attributes.GetNamedItem("setMain");
								XmlNode ssAttr = childnode.Attributes.GetNamedItem("setSub");

								// A missing attribute keeps the default: null name, empty GUID,
								// false flags.
								if (nameAttr != null)
									remParamValInfo.name = nameAttr.Value;
								if (guidAttr != null)
									remParamValInfo.guid = new Guid(guidAttr.Value);
								if (smAttr != null)
									remParamValInfo.setMain = smAttr.Value == "true";
								if (ssAttr != null)
									remParamValInfo.setSub = ssAttr.Value == "true";

								removableParameters.Add(remParamValInfo);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				TaskDialog.Show(Lang.ReadINI(App.LangPath, "Exception", "Settings load from XML error!"), Lang.ReadINI(App.LangPath, "Exception", "Can't load settings from XML file. Check it."));
				Log.WriteLog("[MireVo.RemNumCommand.MgetRemNumSettingsXML] " + e);
				return false;
			}
			return true;
		}
	}
}
