using MIREVO;
using GPXPSPartReader;
using System;
using System.Printing;

namespace GPPreviewCode
{
	/// <summary>
	/// Interface which is composed of all XpsNodes required by print Helper.
	/// </summary>
	public interface IGPPrintHelper
	{
		#region Properties

		/// <summary>
		/// Provides us the information about whether print job is color or not.
		/// </summary>
		bool IsColorJob
		{ get; }

		/// <summary>
		/// Boolean method is defined to get the information about the job settings wether it is a Duplex or a Simplex Job.
		/// </summary>
		bool IsDuplexJob
		{ get; }

		/// <summary>
		/// Job N-Up property of the job settings defines how many print pages of the source document are combined 
		/// to produce one logical page of the output document.
		/// </summary>
		uint JobNUp
		{ get; }

		/// <summary>
		/// Number of copies to print. This is an integer value greater than or equal to 1. No maximum value is defined.
		/// </summary>
		uint Copies
		{ get; }

		/// <summary>
		/// This property allows multiple-copy jobs to be collated. 
		/// 
		/// If Collate is true, the product produces the specified number of copies of the document before it produces additional copies. 
		/// For example, if Copies is 2 and Collate is true, the output would be page1, page2, 
		/// page3, page1, page2, page3, if Copies is 2 and Collate is false, the output would be page1, page1, page2, page2, page3, page3.
		/// </summary>
		bool Collate
		{ get; }

		/// <summary>
		/// Defines the size of the paper to which the job would get printed.
		/// </summary>
		uint JobPaperSize
		{ get; }

		#region Printer Count Properties

		/// <summary>
		/// Property to get the total pages of a document which are set to be print in a color mode.
		/// </summary>
		int TotalColorPageCount
		{ get; }

		/// <summary>
		/// Property to get the total pages of a document which are set to be print in black and white mode.
		/// </summary>
		int TotalBWPageCount
		{ get; }

		/// <summary>
		/// Property to get the total pages of a document which are printed in the color mode.
		/// </summary>
		int PrintedColorPageCount
		{ get; }

		/// <summary>
		/// Property to get the total pages of a document which are printed in black and white mode.
		/// </summary>
		int PrintedBWPageCount
		{ get; }

		#endregion // End :  Printer Count Properties

		/// <summary>
		/// Property to get the target printer queue.
		/// </summary>
        PrintQueue TargetPrintQueue
		{ get; }
		#endregion // End : Properties

		#region Method

		/// <summary>
		/// Function resolves the print ticket.
		/// </summary>
        GPResult ResolvePrintTicket(PrintTicket ptSrc, PrintTicketScope eScope, out PrintTicket ptDest);

		/// <summary>
		/// Method that lets the developer print the full FDS through XPS Print API.
		/// </summary>
		GPResult PrintFDS(IGPFixedDocumentSequence igpFDS);

		/// <summary>
		/// Method that lets us print the full FD through XPS Print API.
		/// </summary>
		GPResult PrintFD(IGPFixedDocument igpFD);

		/// <summary>
		/// Function lets us print the FP through the XPS-Print API.
		/// </summary>
		GPResult PrintFP(IGPFixedPage igpFP);

		#endregion // End : Method
	}
}
