/*
 * Mirrors the XPS Print API job status. XPS_JOB_STATUS reports progress by document and page, and
 * its completion field holds one of four states stored as an int.
 */
namespace MIREVO
{
    enum XPS_JOB_COMPLETION : int
    {
        XPS_JOB_IN_PROGRESS = 0,
        XPS_JOB_COMPLETED = 1,
        XPS_JOB_CANCELLED = 2,
        XPS_JOB_FAILED = 3,
    };

    struct XPS_JOB_STATUS 
    {
        public uint jobId;
        public int currentDocument;
        public int currentPage;
        public int currentPageTotal;
        public XPS_JOB_COMPLETION completion;
        public int jobStatus;
    };
}
