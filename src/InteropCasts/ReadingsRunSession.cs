/*
 * Sets up and runs one readings run on a COM instrument object and receives its results through
 * the inherited event sink. StartReadings first drops any earlier event subscription and resets
 * the processed count. It then subscribes this object through the run's connection point and
 * creates the run from the read configuration. When that configuration reports readings, it builds
 * a template whose plate layouts mark which positions to read, attaches the empty Readings
 * collection and starts the run. The connection point and cookie kept here let a later
 * StartReadings, Dispose or the finalizer call Unadvise, and StopReadings only stops the run.
 */
using MCREADINGSLib;
using MHLDLib;
using NormeRex.Desktop.MantaIntegration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using TEMPLATESLib;

namespace InteropCasts
{
    internal class ReadingsRunSession : ReadingsRunEventSink, IDisposable
    {
        /// <summary>
        /// Lets Dispose unsubscribe at most once, whether it is called explicitly or from the
        /// finalizer.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Connection point and cookie returned by Advise; Unadvise needs both, and the cookie is
        /// set back to zero once unsubscribed.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        private int m_iRunCookie;

        private readonly IReadConfigurationElementBase _readConfig;
        private readonly ReadingsRunGeneric _readingsRun;
        /// <summary>
        /// One BitArray per plate layout with one bit per plate position; a false bit excludes that
        /// position from reading.
        /// </summary>
        private readonly List<BitArray> _positionsToRead;

        /// <summary>
        /// The ReadingsRun is fetched once here and that same object is used by every later call.
        /// </summary>
        public ReadingsRunSession(IMantaHLD mantaHld, IReadConfigurationElementBase readConfig, List<BitArray> positionsToRead)
        {
            _readConfig = readConfig;
            _readingsRun = mantaHld.ReadingsRun;
            _positionsToRead = positionsToRead;
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not checked, so the finalizer path also calls Unadvise on the COM
        /// connection point.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                DisconnectEventsSink();
            }
            disposed = true;
        }

        ~ReadingsRunSession()
        {
            Dispose(false);
        }

        /// <summary>
        /// If the connection point is set but the cookie is zero, this throws; that is also the
        /// state a previous Unadvise leaves behind, because the connection point reference is kept.
        /// </summary>
        private void DisconnectEventsSink()
        {
            if (m_ConnectionPoint != null)
            {
                if (m_iRunCookie == 0)
                    throw new InvalidProgramException("Connection point not set");
                m_ConnectionPoint.Unadvise(m_iRunCookie);
                m_iRunCookie = 0;
            }
        }

        #endregion

        /// <summary>
        /// The order matters: unsubscribe before Advise so the sink is not registered twice, reset
        /// the count so ReadingsMade starts at index 1, build the template only after Create
        /// reports the plate size, and attach Readings before Start so incoming ReadingsMade calls
        /// have a collection to read.
        /// </summary>
        public IReadConfigurationMantaUsage StartReadings()
        {
            //Force disconnection of current connection onto Results
            DisconnectEventsSink();

            ResetReadCount();

            // Set the readings to record into
            Readings readings = _readingsRun.CurrentReadings as Readings;

            // Subscribe to events
            IConnectionPointContainer cpc = _readingsRun as IConnectionPointContainer;
            // The GUID of the event interface selects which connection point the container
            // returns.
            Guid connectionInterface = typeof(_IReadingsRunEvents).GUID;
            cpc.FindConnectionPoint(ref connectionInterface, out m_ConnectionPoint);
            this.m_ConnectionPoint.Advise(this, out m_iRunCookie);

            IReadConfigurationMantaUsage readConfigMantaUsage = _readingsRun.Create(_readConfig) as IReadConfigurationMantaUsage;

            if (readConfigMantaUsage.AnyReadings)
            {
                CreateReadTemplate(readConfigMantaUsage.PlateWidth, readConfigMantaUsage.PlateHeight);
            }

            // Check the readings are empty
            if (readings.Count != 0)
            {
                // Existing entries would make ReadingsMade's index range, counted from 1, point at
                // old readings.
                throw new InvalidProgramException("There are already existing readings.");
            }

            // Set the readings
            Readings = readings;

            // Start it off
            int iStartResult = _readingsRun.Start();

            return readConfigMantaUsage;
        }

        public void StopReadings()
        {
            _readingsRun.Stop();
        }

        /// <summary>
        /// Validates the layouts, creates the COM template objects, fills one plate layout per
        /// BitArray, checks the well types and assigns the finished template to the run. For
        /// example, a 12 by 8 plate gives 96 positions, so every BitArray must have Count 96.
        /// </summary>
        private void CreateReadTemplate(int iPlateWidth, int iPlateHeight)
        {
            int iNumUsers = iPlateHeight * iPlateWidth;
            var nLayouts = _positionsToRead.Count();

            if (_positionsToRead != null)
            {
                if (nLayouts == 0)
                {
                    throw new ArgumentException("The positionsToRead list does not contain any layouts.");
                }

                // check each layout has one bit per position on the plate
                for (int iLayout = 0; iLayout < nLayouts; iLayout++)
                {
                    if (_positionsToRead[iLayout].Count != iNumUsers)
                    {
                        throw new ArgumentException(string.Format("The BitArray (layout {0}) of positions to measure is a different size to the layout reported in the MantaUsage of the readings configuration.", iLayout));
                    }
                }
            }

            // The COM classes are created from their class IDs through Marshal.GetTypeFromCLSID
            // and Activator.CreateInstance, not through interop constructors.
            Type typeOfWellTypesManager = Marshal.GetTypeFromCLSID(new Guid("B2295F9E-2FE7-11D4-8359-0050DAE00239"));
            WellTypesManager TypeManager = (WellTypesManager)Activator.CreateInstance(typeOfWellTypesManager);

            Type typeOfTemplate = Marshal.GetTypeFromCLSID(new Guid("7C6CDC74-1D0E-11D4-833B-0050DAE00239"));
            Template template = (Template)Activator.CreateInstance(typeOfTemplate);
            template.WellTypesManager = TypeManager;
            template.Width = iPlateWidth;
            template.Height = iPlateHeight;
            template.Name = "Run Template";

            // Multiple plate layouts can only be defined if the IsMultiplePlate flag is set
            if (nLayouts > 1)
            {
                template.IsMultiplePlate = true;
            }
            else
            {
                template.IsMultiplePlate = false;
            }

            template.AllowNonContiguousGroups = true;
            // This list includes 1 and 5, the two well type numbers that CreatePlateLayout
            // assigns.
            template.SelectedWellTypes = new object[] { 1, 2, 3, 5 };
            ITemplate itemplate = template;
            CreateItemTemplateLayouts(itemplate, iNumUsers, nLayouts);

            // Check if the newly defined template contains hidden or unknown well types - if so produce an error.
            int iBadPos;
            // A return of 1 or 2 rejects the template and iBadPos names the offending position;
            // any other return value lets the setup continue.
            int iRetVal1 = itemplate.CheckWellTypes(out iBadPos);
            if (iRetVal1 == 1)
            {
                throw new InvalidOperationException(string.Format("Position {0} uses a hidden well type, this cannot be used, removed the use of this type and check the WellTypesManager", iBadPos));
            }
            if (iRetVal1 == 2)
            {
                throw new InvalidOperationException(string.Format("Position {0} uses a well type which does not exist, this cannot be used, removed the use of this type and check the WellTypesManager", iBadPos));
            }


            // Create the Template for Endpoint Reading.
            int iRetVal = itemplate.SetupPlateLayoutsToReadSimple();

            // The template is assigned only after its layouts and read setup are complete.
            _readingsRun.Template = template;
        }

        /// <summary>
        /// Layouts are added in list order, so layout n is referenced by the 1-based index n+1. For
        /// example, three layouts give PlateLayoutIndexes {1, 2, 3}, boxed as objects for the COM
        /// array, in one step that runs once.
        /// </summary>
        private void CreateItemTemplateLayouts(ITemplate template, int numUsers, int numLayouts)
        {
            // Setup a plate layout for selecting which wells to read NTC / standard and a Plate layout 
            // for why tube should be put in that position e.g. NTC

            template.Initialise(numLayouts);

            // Build a simple template

            for (int iLayout = 0; iLayout < numLayouts; iLayout++)
            {
                CreatePlateLayout(template, numUsers, iLayout);
            }

            TEMPLATESLib.SequenceStep SeqStep;
            SeqStep = template.SequenceSteps.Add() as TEMPLATESLib.SequenceStep;
            SeqStep.PlateLayoutIndexes = Enumerable.Range(1, numLayouts).Cast<object>().ToArray();
            SeqStep.RepeatCount = 1;
        }

        /// <summary>
        /// Adds one WellTypeGroup per position in position order, so group iuser matches bit iuser;
        /// with no list, every position is included.
        /// </summary>
        private void CreatePlateLayout(ITemplate template, int numUsers, int iLayout)
        {

            Type typeOfPlateLayout = Marshal.GetTypeFromCLSID(new Guid("F1E448BA-273E-11D4-834D-0050DAE00239"));
            TEMPLATESLib.PlateLayout plateLayout = (TEMPLATESLib.PlateLayout)Activator.CreateInstance(typeOfPlateLayout);
            template.PlateLayouts.AddItem(plateLayout);

            for (int iuser = 0; iuser < numUsers; iuser++)
            {
                bool bIsToBeRead = true;
                if (_positionsToRead != null)
                {
                    // When false then this isn't a well to be read so will be set to wgExcluded
                    bIsToBeRead = _positionsToRead[iLayout][iuser];
                }
                int iGroup;
                int iType;

                // these are integers 
                if (bIsToBeRead)
                {
                    iGroup = 1; //wgIncluded;
                    iType = 5; //stSampleWell;
                }
                else
                {
                    iGroup = 0; // wgExcluded
                    iType = 1; //stStandardWell;
                }
                TEMPLATESLib.WellTypeGroup wellTypeGroup = plateLayout.Add() as TEMPLATESLib.WellTypeGroup;
                wellTypeGroup.WellGroup = iGroup;
                wellTypeGroup.WellType = iType;
            }
        }
    }
}
