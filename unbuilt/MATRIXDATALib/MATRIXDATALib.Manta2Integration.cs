/*
 * Declares COM interfaces for matrix readings data. A per-matrix interface carries type, name,
 * wells, group means and scan size. Per-well and per-item interfaces for endpoint, kinetic and
 * scan readings all derive from IStatusesBase. A collection is indexed by a VARIANT element
 * number, and a plates interface holds plates and a template. Wells, Cycles, Scans and the plates
 * come back as VARIANTs, which arrive as object and need a cast or conversion before use.
 */
namespace MATRIXDATALib {
    using System.Runtime.InteropServices;

    [ComImport()]
    [Guid("2BF13AB1-E097-11D4-845B-0050DAE00239")]
    [TypeIdentifier()]
    public interface ICommonMatrixData {
        
        [DispId(5)]
        MANTAENUMSLib.READINGTYPE Type {
            [DispId(5)]
            get;
            [DispId(5)]
            [param: In()]
            set;
        }
        
        [DispId(7)]
        string Name {
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(7)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// MarshalAs Struct means a VARIANT, so the object can hold whatever the COM side puts
        /// there; nothing here fixes its shape.
        /// </summary>
        [DispId(11)]
        object Wells {
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        
        /// <summary>
        /// The indexer is named Mean in metadata, is read-only and is selected by group index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Mean")]
        double this[[In()] int lGroupIndex] {
            [DispId(20)]
            get;
        }
        
        /// <summary>
        /// ScanWidth and ScanHeight can be both read and set, unlike most other members of this
        /// interface.
        /// </summary>
        [DispId(39)]
        int ScanWidth {
            [DispId(39)]
            get;
            [DispId(39)]
            [param: In()]
            set;
        }
        
        [DispId(40)]
        int ScanHeight {
            [DispId(40)]
            get;
            [DispId(40)]
            [param: In()]
            set;
        }
    }

    [ComImport()]
    [Guid("BC195201-E0B7-11D4-845B-0050DAE00239")]
    [TypeIdentifier()]
    public interface IEndpointWellData : IStatusesBase {
        
        [DispId(10)]
        double Reading {
            [DispId(10)]
            get;
            [DispId(10)]
            [param: In()]
            set;
        }
    }

    [ComImport()]
    [Guid("BC19520A-E0B7-11D4-845B-0050DAE00239")]
    [TypeIdentifier()]
    public interface IKineticItemData : IStatusesBase {
        
        [DispId(11)]
        double Reading {
            [DispId(11)]
            get;
            [DispId(11)]
            [param: In()]
            set;
        }
        
        [DispId(12)]
        double Time {
            [DispId(12)]
            get;
            [DispId(12)]
            [param: In()]
            set;
        }
    }

    [ComImport()]
    [Guid("BC195208-E0B7-11D4-845B-0050DAE00239")]
    [TypeIdentifier()]
    public interface IKineticWellData : IStatusesBase {
        
        [DispId(11)]
        object Cycles {
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }

    [ComImport()]
    [Guid("2BF13AB5-E097-11D4-845B-0050DAE00239")]
    [TypeIdentifier()]
    [System.Reflection.DefaultMember("Item")]
    public interface IMatrixDataCollection : System.Collections.IEnumerable {
        
        /// <summary>
        /// DispId 0 marks Item as the default member for late-bound callers, matching the
        /// DefaultMember attribute; ElementNo goes across as a VARIANT rather than an int.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Item([In()]
                    [MarshalAs(UnmanagedType.Struct)]
                    object ElementNo);
        
        [DispId(1)]
        int Count {
            [DispId(1)]
            get;
        }
    }

    [ComImport()]
    [Guid("62D98F71-E260-11D4-845F-0050DAE00239")]
    [TypeIdentifier()]
    public interface IPlatesData {
        
        /// <summary>
        /// Plates is split into get_Plates and set_Plates, both at DispId 1; the setter takes its
        /// VARIANT by ref, so the caller passes a variable rather than a literal.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_Plates();
        
        [System.Runtime.CompilerServices.SpecialName]
        [DispId(1)]
        void set_Plates([In()]
                        [MarshalAs(UnmanagedType.Struct)]
                        ref object pVal);
        
        [DispId(5)]
        object Template {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.IUnknown)]
            get;
            [DispId(5)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.IUnknown)]
            set;
        }
        
        /// <summary>
        /// Template and UpdateTemplate exchange raw IUnknown pointers typed as object, so any COM
        /// object can be passed.
        /// </summary>
        [DispId(11)]
        void UpdateTemplate([In()]
                            [MarshalAs(UnmanagedType.IUnknown)]
                            object __MIDL_0024);
    }

    [ComImport()]
    [Guid("132CECC3-A0EA-4D97-AE2F-75F5129122E3")]
    [TypeIdentifier()]
    public interface IScanItemData : IStatusesBase {
        
        [DispId(11)]
        double Reading {
            [DispId(11)]
            get;
            [DispId(11)]
            [param: In()]
            set;
        }
    }

    [ComImport()]
    [Guid("B0ABA0CE-12A3-4986-9C93-648F44BECED9")]
    [TypeIdentifier()]
    public interface IScanWellData : IStatusesBase {
        
        [DispId(11)]
        object Scans {
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }
}
