/*
 * Declares a COM collection interface with a count, removal by element number, and enumeration
 * inherited from IEnumerable, for use through embedded interop types.
 */
namespace MASSDATALib {
    using System.Runtime.InteropServices;

    [ComImport()]
    [Guid("4341B8AF-2DE6-11D5-84A2-0050DAE00239")]
    [TypeIdentifier()]
    [System.Reflection.DefaultMember("Item")]
    public interface IAssayResultVersionCollection : System.Collections.IEnumerable {
        
        [DispId(1)]
        int Count {
            [DispId(1)]
            get;
        }
        
        [DispId(3)]
        void Remove([In()]
                    int lElementNo);
    }
}
