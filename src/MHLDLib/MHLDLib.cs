/*
 * Declares the COM interfaces of a readings driver. An entry interface hands out the run object
 * and creates new reading configurations. An IDispatch event interface lets a run report readings,
 * progress and outcome. A configuration interface describes matrices, plate size, import settings
 * and extra parameters. The run interface takes a template, starts and stops, and exposes current
 * readings. Interfaces without an InterfaceType attribute default to dual, so their member order
 * fixes vtable slots while DispIds serve late-bound callers.
 */
namespace MHLDLib {
    using System.Runtime.InteropServices;

    [ComImport()]
    [Guid("68E023CF-CC4C-11D4-8441-0050DAE00239")]
    [TypeIdentifier()]
    public interface IMantaHLD {
        
        [DispId(1)]
        ReadingsRunGeneric ReadingsRun {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// A new reading configuration of the driver (its IReadConfigurationElementBase), as Manta2XHldProcessor creates it.
        /// </summary>
        object CreateNew();
    }

    [ComImport()]
    [Guid("563D30F9-A34B-11D4-83F5-0050DAE00239")]
    [TypeIdentifier()]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IReadingsRunEvents {
        
        /// <summary>
        /// Each call carries a single value, addressed by cycle index and well index together.
        /// </summary>
        [DispId(2)]
        void PassKineticWellReading([In()] int nCycleIndex, [In()] int nWellIndex, [In()] double dReading);
        
        [DispId(3)]
        void ReadingsMade([In()] int nReadings);
        
        [DispId(4)]
        void ReadingsCompleted();
        
        [DispId(5)]
        void ReadingsStopped([In()] int b);
        
        [DispId(6)]
        void ReadingsFailed();
        
        [DispId(7)]
        void ReadingsTubeRequired();
        
        [DispId(8)]
        void ReadingsErrorContinue();
        
        [DispId(9)]
        void ReadingsErrorRetry();
        
        [DispId(10)]
        void ReadingsPlateRead();
    }

    [ComImport()]
    [Guid("80194464-9F89-11D4-83EC-0050DAE00239")]
    [TypeIdentifier()]
    public interface IReadConfigurationMantaUsage {
        
        /// <summary>
        /// IndexerName names this indexer ReadingType in metadata; it is read-only and selected by
        /// matrix number.
        /// </summary>
        [DispId(1)]
        [System.Runtime.CompilerServices.IndexerName("ReadingType")]
        MANTAENUMSLib.READINGTYPE this[[In()] int lzMatrixNum] {
            [DispId(1)]
            get;
        }
        
        /// <summary>
        /// SpecialName get_ methods stand for parameterized COM properties, which C# can't declare
        /// as named indexers; each takes its index as a plain int argument.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [DispId(2)]
        int get_ScanSettingsPointsHoriz([In()] int lzMatrixNum);
        
        [System.Runtime.CompilerServices.SpecialName]
        [DispId(3)]
        int get_ScanSettingsPointsVert([In()] int lzMatrixNum);
        
        [DispId(21)]
        int NoMatrices {
            [DispId(21)]
            get;
        }
        
        [DispId(22)]
        int RangeNoPlatesMin {
            [DispId(22)]
            get;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        [DispId(25)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_MatrixName([In()] int lzMatrixNumber);
        
        [DispId(30)]
        string Description {
            [DispId(30)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(37)]
        bool IsImported {
            [DispId(37)]
            get;
        }
        
        [DispId(38)]
        string ImportScriptText {
            [DispId(38)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(39)]
        int NumAdditionalParams {
            [DispId(39)]
            get;
        }
        
        /// <summary>
        /// These two getters and the one below take the same lParamNum, so a given number selects
        /// the short name and the data of one additional parameter.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [DispId(40)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AdditionalParamShortName([In()] int lParamNum);
        
        [System.Runtime.CompilerServices.SpecialName]
        [DispId(41)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AdditionalParamData([In()] int lParamNum);
        
        [DispId(43)]
        bool AnyReadings {
            [DispId(43)]
            get;
        }
        
        /// <summary>
        /// pIUnkToCompare is marshalled as a raw IUnknown pointer; bstrDiffInfo is in/out by ref,
        /// so the caller passes a string variable and reads back whatever the callee writes, apart
        /// from the bool result.
        /// </summary>
        [DispId(56)]
        bool CompareForDAQChange([In()]
                                 [MarshalAs(UnmanagedType.IUnknown)]
                                 object pIUnkToCompare,
                                 [In()]
                                 [Out()]
                                 [MarshalAs(UnmanagedType.BStr)]
                                 ref string bstrDiffInfo);

        /// <summary>
        /// The plate's width and height (positions across and down) of the configuration, as ReadingsRunSession reads them
        /// to build the run's template.
        /// </summary>
        int PlateWidth {
            get;
        }

        int PlateHeight {
            get;
        }
    }

    [ComImport()]
    [Guid("231DAFCD-096E-11D4-A784-0080AD8B0F53")]
    [TypeIdentifier()]
    public interface IReadingsRun {
        
        [DispId(101)]
        object CurrentReadings {
            [DispId(101)]
            [return: MarshalAs(UnmanagedType.IUnknown)]
            get;
        }
        
        /// <summary>
        /// Create takes any object as IUnknown and returns an IDispatch pointer typed only as
        /// object, so the caller must cast it.
        /// </summary>
        [DispId(103)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Create([In()]
                      [MarshalAs(UnmanagedType.IUnknown)]
                      object pIUnknown);
        
        /// <summary>
        /// Template is read and written as a raw IUnknown pointer typed as object, so the caller
        /// casts a read value to the interface it needs.
        /// </summary>
        [DispId(106)]
        object Template {
            [DispId(106)]
            [return: MarshalAs(UnmanagedType.IUnknown)]
            get;
            [DispId(106)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.IUnknown)]
            set;
        }
        
        [DispId(107)]
        int Start();
        
        [DispId(108)]
        void Stop();
    }
}
