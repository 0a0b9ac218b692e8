using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.UI;

namespace MireVo
{
  /// <summary>
  /// Manual mode means no transaction is opened for this command, so any step that changes the
  /// document must start its own.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  public class NumCommand : IExternalCommand
  {

    public Result Execute (ExternalCommandData commandData, ref string message, ElementSet elements)
    {
      Command.rvtDoc = commandData.Application.ActiveUIDocument.Document;
      UIApplication uiApp = commandData.Application.ActiveUIDocument.Application;
      Autodesk.Revit.ApplicationServices.Application app = commandData.Application.Application;

      // Settings must load before anything else, because every later step is switched by flags
      // read here; on failure the command stops before the splash opens.
      if (!Command.MgetXMLPropetries ()) return Result.Failed ;

      WaitSplashForm waitSplashForm = new WaitSplashForm();
      waitSplashForm.Show () ;

      Command.MgetSharedParameters (Command.rvtDoc) ;

      // Sorting by name means that if two shared parameters have the same GUID, the one that sorts
      // last fills in the row.
      Command.sharedParamsList.Sort ((x, y) => string.Compare (x.SPname, y.SPname)) ;


      // Check SParams list, rebuild addedParamsList rows for selected settings
      foreach (Command.SharedParameterInfo sp in Command.sharedParamsList) {
        // A row whose GUID matches no shared parameter keeps whatever existence and group values
        // it already had.
        foreach (Command.AddedSParameterInfo addedParam in Command.addPlateSParametersList) {
          if (addedParam.APguid == sp.SPguid) {
            addedParam.APexist = sp.SPname ;
            addedParam.APgroup = sp.SPgroup ;
          }
        } // Add Shared Parameters end foreach

        foreach (Command.AddedSParameterInfo addedParam in Command.addProfSParametersList) {
          if (addedParam.APguid == sp.SPguid) {
            addedParam.APexist = sp.SPname ;
            addedParam.APgroup = sp.SPgroup ;
          }
        } // Add Shared Parameters end foreach
      } // Check SParams list, rebuild addedParamsList rows for selected settings end foreach


      // Error elements are cleared before any step runs, so the report lists only this run.
      Command.repErrorElements.Clear () ;

      // Add Parameters
      if (Command.paramSetPlates || Command.paramSetProfiles) {
        // Add Parameters
        Command.MaddSharedParameters (Command.rvtDoc, app, uiApp) ;

        // Main plates
        if (Command.paramSetPlates) Command.MsetSinglePlatesParametersValue (Command.rvtDoc) ;

        // joint plates and profiles
        Command.MgetJointPlatesAndProfilesParametersValue (Command.rvtDoc) ;
        // This must follow the get step, which collects the values it writes.
        Command.MsetJointPlatesAndProfilesParametersValue (Command.rvtDoc) ;
      }

      // MainPart
      Command.MainPartAnalysis (Command.rvtDoc) ;

      // Main numbers: set mark & SP numbers
      if (Command.numSetMark || Command.numSetMarkSP) {
        Command.MsetMainPartNums (Command.rvtDoc) ;
      }

      // Connected and case elements
      if (Command.conSetMark || Command.conSetGroup) {
        // clear  lists
        Command.ConnectedElementsUids.Clear () ;
        // Connection state is reset on each run so marks from an earlier run do not carry over.
        Command.unmarkConnectedElements.Clear () ;
        Command.Assemblies.Clear () ;

        // collect welds
        Command.MgetSingleWelds (Command.rvtDoc) ;
        Command.MgetJointWelds (Command.rvtDoc) ;
        Command.McollectAssemblies (Command.rvtDoc) ;
        // Welds and assemblies must be collected before this step, and marks are set only after
        // it.
        Command.MrewindConnection () ;

        // set marks
        Command.MsetMarks (Command.rvtDoc) ;
      }

      // The splash closes before the report runs, so it cannot cover the report.
      waitSplashForm.Close ();

      // numbering REPORT
      Command.UgetUnmarkElemsInfo (Command.rvtDoc) ;
      if (Command.genShowReport) Command.MshowReport () ;

      return Result.Succeeded ;
    }
  }
}
