using System;
using System.IO;
using System.Reflection;
using GPPreviewCode;
using MIREVO;
using Xunit;

namespace Tests
{
    public class PreviewTests
    {
        /// <summary>
        /// What GPPreviewWindow.CreatePreviewUI and CreateFilterPipeline build from TalriVo.cfg:
        /// the UI type, then each filter loaded the way the window loads it (LoadFile + type
        /// name); the filters find each other's escapes by those names. No printing path means
        /// the preview's own print filter.
        /// </summary>
        [Fact]
        public void TalriVoCfgNamesTheUIEveryFilterAndThePrintFilter()
        {
            GPFilterXMLReader gpFilterXMLReader;
            Assert.False(GPResult.FAILED(GPFilterXMLReader.CreateInstance(out gpFilterXMLReader)));

            string strAssembly, strType;
            Assert.False(GPResult.FAILED(gpFilterXMLReader.GetUIFrameworkDetails(out strAssembly, out strType)));
            Assert.True(File.Exists(strAssembly), strAssembly);
            Assert.Equal("TalriVo.PreviewUI", strType);

            int nFilters = 0;
            gpFilterXMLReader.ResetActionFilters();
            while (gpFilterXMLReader.NextActionFilter())
            {
                Assert.False(GPResult.FAILED(gpFilterXMLReader.GetActionFilterDetails(out strAssembly, out strType)));
                Type filterType = Assembly.LoadFile(strAssembly).GetType(strType);
                Assert.True(null != filterType, strType);
                Assert.True(null != filterType.GetInterface(typeof(IGPPipelineFilter).FullName), strType);
                Assert.True(null != filterType.GetInterface(typeof(IGPEscape).FullName), strType);
                nFilters++;
            }
            Assert.Equal(13, nFilters);

            Assert.Equal(GPResult.S_FALSE, gpFilterXMLReader.GetPrintingFilterDetails(out strAssembly, out strType).ErrorCode);
        }
    }
}
