/*
 * Data holder that pairs an index range with a boolean flag through plain read/write properties;
 * the parameterless constructor leaves the range at its default and the flag false.
 */
using System;
using MIREVO;

namespace TalriVo
{
    public class UnloadParam
    {
        private Range unloadRange;
        public Range UnloadRange
        {
            get { return unloadRange; }
            set { unloadRange = value; }
        }
        private bool stopChangeRef;
        public bool StopChangeRef
        {
            get { return stopChangeRef; }
            set { stopChangeRef = value; }
        }
        public UnloadParam(Range range, bool stopChangeRef)
        {
            unloadRange = range;
            this.stopChangeRef = stopChangeRef;
        }
        public UnloadParam()
        {
        }
    }
}
