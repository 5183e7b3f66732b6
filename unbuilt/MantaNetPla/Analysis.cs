/*
 * Runs a PLA analysis over one or more plates. Calculate is called once per evaluation plate, in
 * order from plate 1. Each call adds that plate's endpoint readings to _plateReadings, and the
 * call for the last plate passes every plate, with the dose layout and the settings XML, to
 * Calculator. The report HTML and chart PNG from that call are kept for the two getters. The
 * editor methods show the settings in PlaUi, with or without a results preview, and return an
 * answer code that says whether the caller must accept the change, recalculate or do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using MantaNetPla.Model;
using MantaNetPla.Utility;
using MantaNetPla.Utility.Manta;
using MantaNetPlaSettings;
using Microsoft.CSharp.RuntimeBinder;
using PlaUi;
using PlaUi.Model;
using PlateAssay;
using Utility.ModifiedLJ.Charting;
using Utility.ModifiedLJ.Curves;
using Utility.ModifiedLJ.Exceptions;
using WebDesktopCommon;

namespace MantaNetPla
{
  [ClassInterface(ClassInterfaceType.AutoDual)]
  [ComVisible(true)]
  [Guid("B9E88CED-A0A1-4b65-8CFB-17DAE3E4E52A")]
  public class Analysis
  {
    /// <summary>
    /// This field and _chartSrcPng are only set as out values of the final Calculate call, so they
    /// stay null until a complete multi-plate run has finished.
    /// </summary>
    string _additionalReportHtml;
    string _chartSrcPng;
    /// <summary>
    /// Holds one endpoint array per plate for the run in progress. It is shared across Calculate
    /// calls and is rebuilt when plate 1 arrives.
    /// </summary>
    List<double[]> _plateReadings;


    // ----------------- User functions -------------------------
    public string GetAdditionalReportHtml()
    {
      return _additionalReportHtml;
    }
    public string GetChartSrcPng()
    {
      return _chartSrcPng;
    }

    public static string DefaultSettingsXml
    {
      get
      {
        // The same placeholder fills both ConstraintA and ConstraintD, so the default takes both
        // asymptote constraints from the standard curve.
        return String.Format("<MantaNetPlaSettings><Acceptance PercentageRange='20'/><Method Fit='4PL' ConstraintA='{0}' ConstraintD='{0}'/></MantaNetPlaSettings>",
                             "From Standard Curve");
      }
    }
    public string GetDefaultSettingsXml()
    {
      return DefaultSettingsXml;        
    }
    
    public string GetConfigurationText(TRANSFORMSLib.ITransform transform)
    {
      PTRANSLib.ITransformPla pla = transform as PTRANSLib.ITransformPla;
      ZTRANSFORMSLib.ITransformGroupFit tgf = transform as ZTRANSFORMSLib.ITransformGroupFit;

      MantaNetPlaSettings.MantaNetPlaSettings settings = Calculator.DeserializeSettingsXml(pla.SettingsXml);
      StringBuilder desc = new StringBuilder();
      desc.AppendFormat("{0}", MantaNetPlaSettings.Helpers.GetFitDescription(settings.Method));
      // A range within 1e-6 of zero counts as no range, so the clause is left out. For example, 20
      // gives "<fit> with acceptance range 20%".
      if (Math.Abs(settings.Acceptance.PercentageRange) > 0.000001)
      {
        desc.AppendFormat(" with acceptance range {0}%", settings.Acceptance.PercentageRange);
      }
      // A single dose replicate adds nothing; 3 appends " using 3 dose replicates".
      if (tgf.NumConcReps > 1)
      {
        desc.AppendFormat(" using {0} dose replicates", tgf.NumConcReps);
      }
      return desc.ToString();
    }


    // ----------------- Calculation -------------------------
    public string Calculate(TRANSFORMSLib.ITransform transform, TEMPLATESLib.ITemplate templateLayout, string blobHtml)
    {
      try
      {
        int evaluationPlate = transform.EvaluationPlate;
        int numTransformEvaluationPlates = transform.NumPlatesToEvaluate;

        // Plate 1 starts a new run and discards readings kept from any earlier run.
        if (evaluationPlate == 1)
        {
          _plateReadings = new List<double[]>();
        }
        double[] endpointData;
        List<int> unknownWellList;
        // The unknown well list is overwritten on every call, so only the last plate's list
        // reaches Calculator.
        MantaTransforms.GetEndpointInputData(transform, 1/*we are dealing with one plate*/, templateLayout.NumWells, out endpointData, out unknownWellList);
        _plateReadings.Add(endpointData);

        // With 3 plates to evaluate, the calls for plates 1 and 2 return an empty string and only
        // the plate 3 call calculates.
        if (evaluationPlate < numTransformEvaluationPlates)
        {
          return "";
        }

        PTRANSLib.ITransformPla pla = transform as PTRANSLib.ITransformPla;
        var doseSettings = CreateDoseLayoutSettings(pla, templateLayout);        
        string layoutString = MloToLayout.MloToLayoutString(templateLayout as TEMPLATESLib.Template);
        return Calculator.Calculate(_plateReadings, unknownWellList, doseSettings, layoutString, templateLayout.Width, templateLayout.Height,
                                    pla.SettingsXml, blobHtml, out _additionalReportHtml, out _chartSrcPng);
      }
      catch (Exception e)
      {
        // Failures come back as a string with the message and stack trace instead of an exception,
        // so the caller receives them in place of the result text.
        return e.Message + " " + e.StackTrace;
      }
    }

    DoseLayoutSettings CreateDoseLayoutSettings(PTRANSLib.ITransformPla pla, TEMPLATESLib.ITemplate templateLayout)
    {
      ZTRANSFORMSLib.ITransformGroupFit tgf = pla as ZTRANSFORMSLib.ITransformGroupFit;

      // Both sequences are fully enumerated here, so the template and the fit transform are read
      // while this method runs.
      return new DoseLayoutSettings(tgf.NumConcReps, tgf.RepsDirection, GetConcentrations(tgf).ToArray(),
        GetSampleIds(templateLayout).ToArray());
    }
    
    IEnumerable<string> GetSampleIds(TEMPLATESLib.ITemplate templateLayout)
    {
      int numSampleIDs = templateLayout.NumSampleIDs;
      // Template sample IDs are indexed from 1.
      for (int groupOrder = 1; groupOrder <= numSampleIDs; ++groupOrder)
      {
        string sampleId = templateLayout[groupOrder];
        yield return sampleId;
      }
      
      // Add additional unknowns, in case the user does not define one unknown per standard.            
      var numUnknownGroups = MantaUtility.GetNumGroupsOfTypeOnPlatesToRead(templateLayout as TEMPLATESLib.Template, WellType.Unknown);      
      // Pads the names when there are more unknown groups than sample IDs. With 2 IDs and 4
      // unknown groups, this yields "Unknown3" and "Unknown4"; with no surplus nothing is added.
      for (int i = numSampleIDs; i < numUnknownGroups; ++i)
      {        
        string sampleId = String.Format("Unknown{0}", i + 1);
        yield return sampleId;
      }
    }

    IEnumerable<double> GetConcentrations(ZTRANSFORMSLib.ITransformGroupFit tgf)
    {      
      int numSpecifiedConcs = tgf.NumSpecifiedConcs;
      // The fit transform's concentrations are indexed from 1 up to NumSpecifiedConcs.
      for (int i = 1; i <= numSpecifiedConcs; ++i)
      {
        double conc = tgf[i];
        yield return conc;
      }
    }

    // ----------------- PLA UI -------------------------
    public int DisplayEditorNoPreview(
      Object hWndParent, 
      bool canEdit,
      TRANSFORMSLib.ITransform transform)
    {
      PTRANSLib.TransformPla plaTrans = transform as PTRANSLib.TransformPla;
      // With a placeholder results text and no DoRecalculate action, the editor has no results to
      // show and cannot recalculate.
      AnalysisData analysisData = new AnalysisData
        {
          AnalysisXml = new AnalysisXml
            {
              ResultsXml = "(No results - no preview!)",
              SettingsXml = GetSettingsXmlFromTransform(plaTrans)
            },
          AnalysisInteractions = new AnalysisInteractions
          {
            DoRecalculate = null
          }
        };
      // Without edit permission the settings are shown but never stored into the transform.
      if (!canEdit)
      {
        PlaUi.Editor.Display(hWndParent, analysisData, false);
        return (int)TransformEditDialog_AnswerEnum.tead_NONE;
      }
      int retCode = DisplayEditorAndStoreAnyChanges(hWndParent, analysisData, plaTrans, false);
      return retCode;
    }
    
    public int DisplayEditorWithPreview(
      Object hWndParent,
      bool canEdit,
      TRANSFORMSLib.ITransform transform,
      MASSDATALib.IAssayResults ars)
    {
      PTRANSLib.TransformPla plaTrans = transform as PTRANSLib.TransformPla;
      // The preview starts from the results of the latest calculated version.
      string resultsXml = GetAnalysisResultsFromLastCalculated(ars);
      AnalysisData analysisData = new AnalysisData()
        {
          AnalysisXml = new AnalysisXml()
            {
              ResultsXml = resultsXml,
              SettingsXml = GetSettingsXmlFromTransform(plaTrans)
            }
        };
      // Without edit permission the settings and results are shown, with no recalculation, and
      // never stored.
      if (!canEdit)
      {
        analysisData.AnalysisInteractions = new AnalysisInteractions { DoRecalculate = null };
        PlaUi.Editor.Display(hWndParent, analysisData, true);
        return (int)TransformEditDialog_AnswerEnum.tead_NONE;
      }
      // The lambda captures analysisData. Each recalculation therefore uses the settings currently
      // in the editor and writes the new results back into the same object the editor is showing.
      analysisData.AnalysisInteractions = new AnalysisInteractions
        {
          DoRecalculate = () => analysisData.AnalysisXml.ResultsXml = CalculateAndGetPlaResults(ars, analysisData.AnalysisXml.SettingsXml)
        };

      int retCode = DisplayEditorAndStoreAnyChanges(hWndParent, analysisData, plaTrans, true);
      
      return retCode;
    }

    string CalculateAndGetPlaResults(MASSDATALib.IAssayResults ars, string settingsXml)
    {
      // The settings must be stored in the next uncalculated version before Calculate runs, or the
      // calculation would use the previous settings.
      StoreSettingsInArsReadyForCalculation(ars, settingsXml);

      ars.Calculate();

      return GetAnalysisResultsFromLastCalculated(ars);
    }

    string GetAnalysisResultsFromLastCalculated(MASSDATALib.IAssayResults ars)
    {
      dynamic artv = ars.LatestCalculatedVersion;
      PTRANSLib.TransformPla plaTrans = GetPlaTransfrom(artv);
      return plaTrans.AnalysisResults;
    }
    
    void StoreSettingsInArsReadyForCalculation(MASSDATALib.IAssayResults ars, string settingsXml)
    {
      var transformPla = GetPlaTransfrom(ars.NextUncalculatedVersion) as PTRANSLib.ITransformPla;
      transformPla.SettingsXml = settingsXml;
    }

    PTRANSLib.TransformPla GetPlaTransfrom(MASSDATALib.IAssayResultVersion arv)
    {
      dynamic transforms = arv.AssayProtocol.TransformManager.Configured;
      var transformsCol = transforms as TRANSFORMSLib.ITransformCollection;
      // The first PLA transform in the configured collection is returned; with none,
      // InvalidProgramException is thrown.
      foreach (dynamic transform in transformsCol)
      {
        if (transform is PTRANSLib.TransformPla) return transform as PTRANSLib.TransformPla;
      }
      throw new InvalidProgramException("PLA transform not found");
    }
    string GetSettingsXmlFromTransform(PTRANSLib.TransformPla plaTrans)
    {
      string settingsXml = plaTrans.SettingsXml;
      // Null or empty settings fall back to the default settings XML.
      if (String.IsNullOrEmpty(settingsXml))
      {
        return GetDefaultSettingsXml();
      }
      return settingsXml;
    }

    static int DisplayEditorAndStoreAnyChanges(
      Object hWndParent,
      AnalysisData analysisData,
      PTRANSLib.TransformPla plaTrans,
      bool includePreview)
    {
      int retCode = (int)TransformEditDialog_AnswerEnum.tead_NONE;
      // The flag is cleared first so that only changes made during this dialog session count.
      analysisData.AnalysisXml.IsSettingsDirty = false;
      bool dialogAnswerOk = PlaUi.Editor.Display(hWndParent, analysisData, includePreview);
      // Outcomes: OK with the flag set gives ACCEPT and stores the settings. Cancel with no
      // recalculation gives NONE and stores nothing.
      bool doStore = dialogAnswerOk && analysisData.AnalysisXml.IsSettingsDirty;
      if (doStore)
      {
        retCode = (int)TransformEditDialog_AnswerEnum.tead_ACCEPT;
      }

      // After any recalculation the caller is told to RECALCULATE. If the flag is clear, the
      // settings are stored as they stand. If the dialog was cancelled, the settings are first
      // reverted to those last calculated and then stored. OK with the flag set still returns
      // ACCEPT.
      if (analysisData.AnalysisInteractions.NumRecalculations > 0)
      {
        if (!analysisData.AnalysisXml.IsSettingsDirty)
        {
          doStore = true;
          retCode = (int)TransformEditDialog_AnswerEnum.tead_RECALCULATE;
        }
        if (!dialogAnswerOk)
        {
          analysisData.AnalysisXml.RevertSettingsXmlToLastCalculated();
          doStore = true;
          retCode = (int)TransformEditDialog_AnswerEnum.tead_RECALCULATE;
        }
      }
      if (doStore)      
      {
        plaTrans.SettingsXml = analysisData.AnalysisXml.SettingsXml;
      }
      return retCode;
    }

  }
}
