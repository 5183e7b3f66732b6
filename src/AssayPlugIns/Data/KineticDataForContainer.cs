/*
 * A plain list of KineticDataForPosition entries that adds no members of its own.
 */
using System.Collections.Generic;

namespace AssayPlugIns.Data
{
    public class KineticDataForContainer : List<KineticDataForPosition>
    {

    }
}
