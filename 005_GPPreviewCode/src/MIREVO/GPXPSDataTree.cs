using System;
using System.Collections.Generic;
using System.Threading;

namespace MIREVO
{
    /// <summary>
    /// Commit state shared by every node of one print document: set by GPXPSPrintDocument.Commit
    /// once the whole job has been read, or has failed.
    /// </summary>
    public class GPXPSDocumentTreeCommitInfo
    {
        internal readonly ManualResetEvent CommitEvent = new ManualResetEvent(false);
        internal bool IsCommitSuccess;
    }

    /// <summary>
    /// A node of the document (RootObject) and its children, filled while the job is read.
    /// SyncGet waits for a child that has not arrived until the node or the document is committed.
    /// </summary>
    public class GPXPSDataTree<TNode, TChild>
    {
        private readonly List<TChild> _children = new List<TChild>();
        private readonly GPXPSDocumentTreeCommitInfo _gpCommitInfo;
        private bool _bCommitted;

        public GPXPSDataTree(TNode node, GPXPSDocumentTreeCommitInfo gpCommitInfo)
        {
            RootObject = node;
            _gpCommitInfo = gpCommitInfo;
        }

        public TNode RootObject { get; private set; }

        public List<TChild> Children
        {
            get { return _children; }
        }

        public GPResult Add(TChild child)
        {
            lock (_children)
            {
                _children.Add(child);
                Monitor.PulseAll(_children);
            }
            return new GPResult(String.Empty, GPResult.S_OK);
        }

        public GPResult Update(int nIndex, TChild child)
        {
            lock (_children)
            {
                if ((0 > nIndex) || (nIndex >= _children.Count))
                {
                    return new GPResult("Update(...) :- index out of range", GPResult.E_INVALIDARG);
                }
                _children[nIndex] = child;
            }
            return new GPResult(String.Empty, GPResult.S_OK);
        }

        public GPResult Get(int nIndex, out TChild child)
        {
            child = default(TChild);
            lock (_children)
            {
                if ((0 > nIndex) || (nIndex >= _children.Count))
                {
                    return new GPResult("Get(...) :- index out of range", GPResult.E_INVALIDARG);
                }
                child = _children[nIndex];
            }
            return new GPResult(String.Empty, GPResult.S_OK);
        }

        /// <summary>
        /// Past the last child once everything is committed, child is left null with S_OK.
        /// </summary>
        public GPResult SyncGet(int nIndex, out TChild child)
        {
            child = default(TChild);
            lock (_children)
            {
                while ((nIndex >= _children.Count) && (false == _bCommitted) && (false == _gpCommitInfo.CommitEvent.WaitOne(0)))
                {
                    Monitor.Wait(_children, 100);
                }
                if ((0 <= nIndex) && (nIndex < _children.Count))
                {
                    child = _children[nIndex];
                }
            }
            return new GPResult(String.Empty, GPResult.S_OK);
        }

        public GPResult Commit()
        {
            lock (_children)
            {
                _bCommitted = true;
                Monitor.PulseAll(_children);
            }
            return new GPResult(String.Empty, GPResult.S_OK);
        }
    }

    /// <summary>
    /// The previewed job as the printing and PDF readers see it: one sequence node, its document
    /// nodes and their pages.
    /// </summary>
    public class GPXPSPrintDocument
    {
        private readonly GPXPSDocumentTreeCommitInfo _gpCommitInfo = new GPXPSDocumentTreeCommitInfo();
        private GPXPSPrintDocumentFDS _gpXPSDocumentFDS;

        /// <summary>
        /// A sequence given starts the tree; null asks for the tree there is.
        /// </summary>
        public GPResult GetFDS(IGPFixedDocumentSequence igpFDS, out GPXPSPrintDocumentFDS gpXPSDocumentFDS)
        {
            if (null != igpFDS)
            {
                _gpXPSDocumentFDS = new GPXPSPrintDocumentFDS(igpFDS, _gpCommitInfo);
            }
            gpXPSDocumentFDS = _gpXPSDocumentFDS;
            if (null == gpXPSDocumentFDS)
            {
                return new GPResult("GetFDS(...) :- no document sequence", GPResult.E_FAIL);
            }
            return new GPResult(String.Empty, GPResult.S_OK);
        }

        public GPResult CreateFD(IGPFixedDocument igpFD, out GPXPSPrintDocumentFD gpXPSDocumentFD)
        {
            gpXPSDocumentFD = new GPXPSPrintDocumentFD(igpFD, _gpCommitInfo);
            return new GPResult(String.Empty, GPResult.S_OK);
        }

        public GPResult Commit(bool bIsCommitSuccess)
        {
            _gpCommitInfo.IsCommitSuccess = bIsCommitSuccess;
            _gpCommitInfo.CommitEvent.Set();
            return new GPResult(String.Empty, GPResult.S_OK);
        }

        public GPResult WaitForCommit(out bool bIsCommitSuccess)
        {
            _gpCommitInfo.CommitEvent.WaitOne();
            bIsCommitSuccess = _gpCommitInfo.IsCommitSuccess;
            return new GPResult(String.Empty, GPResult.S_OK);
        }
    }
}
