/*
 * COM interop declarations for a readings collection and a single-reading record, embedded through
 * TypeIdentifier so no interop assembly is needed at run time. Each member's DispId ties it to the
 * matching COM member, so late-bound calls resolve by these numbers. Read status and result type
 * use the MANTAENUMSLib enums.
 */
namespace MCREADINGSLib
{
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("55FFF274-0887-11D4-8321-0050DAE00239")]
    [DefaultMember("Item")]
    [TypeIdentifier]
    public interface IReadings : IEnumerable
    {
        /// <summary>
        /// DispId 0 with DefaultMember makes Item the default member; both the index and the result
        /// travel as VARIANTs, so callers pass and cast plain objects.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Item([In] [MarshalAs(UnmanagedType.Struct)] object ElementNo);

        int Count
        {
            [DispId(1)]
            get;
        }

        /// <summary>
        /// The added element comes back as a VARIANT object rather than a typed interface.
        /// </summary>
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Add();
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("55FFF272-0887-11D4-8321-0050DAE00239")]
    public interface ISingleReadData
    {
        /// <summary>
        /// Every property in this record is read-write, and each getter and setter pair shares one
        /// DispId, as COM property pairs do.
        /// </summary>
        int ID
        {
            [DispId(2)]
            get;
            [DispId(2)]
            [param: In]
            set;
        }

        MANTAENUMSLib.READSTATUS Status
        {
            [DispId(3)]
            get;
            [DispId(3)]
            [param: In]
            set;
        }

        int PlateNumber
        {
            [DispId(4)]
            get;
            [DispId(4)]
            [param: In]
            set;
        }

        int Matrix
        {
            [DispId(6)]
            get;
            [DispId(6)]
            [param: In]
            set;
        }

        int PlateRepeat
        {
            [DispId(7)]
            get;
            [DispId(7)]
            [param: In]
            set;
        }

        double Time
        {
            [DispId(8)]
            get;
            [DispId(8)]
            [param: In]
            set;
        }

        double Reading
        {
            [DispId(9)]
            get;
            [DispId(9)]
            [param: In]
            set;
        }

        int WellRepeat
        {
            [DispId(11)]
            get;
            [DispId(11)]
            [param: In]
            set;
        }

        MANTAENUMSLib.RESULTTYPE ResultType
        {
            [DispId(15)]
            get;
            [DispId(15)]
            [param: In]
            set;
        }

        uint CycleNum
        {
            [DispId(23)]
            get;
            [DispId(23)]
            [param: In]
            set;
        }
    }
}
