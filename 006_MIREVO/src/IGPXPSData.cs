/*
 * Pairs an untyped XPS part object with a GPXPSPartType tag, so one holder can carry any kind of
 * part.
 */
using System;

namespace MIREVO
{
    #region IGPXPSData                                              ---INTERFACE
    /// <summary>
    /// Represents an XPS part.
    /// </summary>
    public interface IGPXPSData
    {
        #region Propeties
        GPXPSPartType PartType
        {
            get;set;
        }
        Object XPSPart
        {
            get;set;
        }
        #endregion
    }
    #endregion
}
