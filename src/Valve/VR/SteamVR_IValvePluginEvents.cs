/*
 * Chaperone config file choices (Live or Temp) and import flags, where BoundsOnly is the value 1.
 */
using System;
using p = System.IntPtr;

namespace Valve.VR
{
    public enum EChaperoneConfigFile
    {
        Live = 1,
        Temp = 2,
    };

    public enum EChaperoneImportFlags
    {
        EChaperoneImport_BoundsOnly = 1,
    };
}
